/*
 * Holds one logbook entry for a product as public fields, with a static ErrorMsg shared by every
 * instance.
 */
namespace GsmLib {
using System;

public class CLogbook	{

 public int        Id;
 public string     Dates;
 public string     Type;
 public string     Commentaire;

 public string     Famille;
 public int        ID_prod;
 public string     Reference;
 public string     Designation;
 public string     Fournisseur;

 public double     Quantite;
 public double     Mouvement;
 public double     Mini;
 public string     Emplacement;
 public double     PUA;
 public double     PUV;

 /// <summary>
 /// Resets every field except Id to an empty string or zero, so a reused instance keeps its
 /// previous Id.
 /// </summary>
 public void 	Init() {
 	Dates          = "";
 	Type           = "";
 	Commentaire    = "";
 	Famille        = "";
 	ID_prod        = 0;
 	Reference      = "";
 	Designation    = "";
 	Fournisseur    = "";
 	Quantite       = 0;
 	Mouvement      = 0;
 	Mini           = 0;
 	Emplacement    = "";
 	PUA            = 0;
 	PUV            = 0;
 }	

 public static string     ErrorMsg = "";

} //class CLogbook
} //namespace
