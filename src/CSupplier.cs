/*
 * Builds a supplier contact record from one semicolon-separated line. FromText clears a new
 * instance with Init, then copies up to twelve columns in order, converting only the fourth to an
 * integer. Missing trailing columns keep their Init defaults. On a conversion failure it fills
 * ErrorMsg but still returns the partly filled record, so the return value alone does not show
 * that parsing failed.
 */
using System;

namespace GsmLib
{
	/// <summary>
	/// Classe CSupplier.
	/// </summary>
	public class CSupplier
	{
		public    int  	Id;
		public    string Societe;
		public    string Sigle;
		public    string Adresse;
		public    int    Code;
		public    string Ville;
		public    string Nom;
		public    string Prenom;
		public    string Poste;
		public    string Tel1;
		public    string Tel2;
		public    string Mail;
		public    string Fax;
		public    static string     ErrorMsg = "";

		/// <summary>
		/// Leaves Id unchanged.
		/// </summary>
		public void Init()
		{
			Societe="";
			Sigle="";
			Adresse="";
			Code=0;
			Ville="";
			Nom="";
			Prenom="";
			Poste="";
		  Tel1="";
			Tel2="";
			Mail="";
			Fax="";
		}
		static public CSupplier FromText(string Line,int Num)
		{
			string SousChamp="";
			CSupplier  C = new CSupplier ();
			C.Init ();
			string [] Parts = Line.Split(';');
			if (Parts.Length==0)
			{
				return null;
			}
			try
			{
				int N = 0;
				
				SousChamp="Societe incorrecte";
				if (Parts.Length>N)
				{
					C.Societe     = Parts[N];
				}
        // N is advanced after every field, which fixes each column's position.
        N=N+1;
				
				SousChamp="Sigle incorrect";
				if (Parts.Length>N)
				{
					C.Sigle     = Parts[N];
				}
        N=N+1;
				
				SousChamp="Adresse incorrecte";
				if (Parts.Length>N)
				{
					C.Adresse     = Parts[N];
				}
        N=N+1;
			
				SousChamp="Code incorrect";
				if (Parts.Length>N)
				{
					// Convert.ToInt32 throws on empty, non-numeric or out-of-range text such as
					// "75A"; fields read before it keep their values and later ones stay at their
					// defaults.
					C.Code     = Convert.ToInt32(Parts[N]);
				}
        N=N+1;

				SousChamp="Ville incorrecte";
				if (Parts.Length>N)
				{
					C.Ville     = Parts[N];
				}
        N=N+1;
			
				SousChamp="Nom incorrect";
				if (Parts.Length>N)
				{
					C.Nom     = Parts[N];
				}
        N=N+1;
			
				SousChamp="Prenom incorrect";
				if (Parts.Length>N)
				{
					C.Prenom     = Parts[N];
				}
        N=N+1;
			
				SousChamp="Poste incorrect";
				if (Parts.Length>N)
				{
					C.Poste     = Parts[N];
				}
        N=N+1;
			
				SousChamp="Tel1  incorrect";
				if (Parts.Length>N)
				{
					C.Tel1     = Parts[N];
				}
        N=N+1;
			
				SousChamp="Tel2 incorrect";
				if (Parts.Length>N)
				{
					C.Tel2     = Parts[N];
				}
        N=N+1;
			
				SousChamp="Mail incorrect";
				if (Parts.Length>N)
				{
					C.Mail     = Parts[N];
				}
        N=N+1;
			
				SousChamp="Fax incorrect";
				if (Parts.Length>N)
				{
					C.Fax     = Parts[N];
				}
        N=N+1;
			          			
			}
			catch
			{
				// ErrorMsg is static and stays set until the next failure overwrites it, since a
				// successful call never clears it.
				ErrorMsg = "Format incorrect ligne " + Num.ToString() + "\n";
				ErrorMsg = ErrorMsg + Line + "\r\n";
				ErrorMsg = ErrorMsg + SousChamp + "\r\n";
				ErrorMsg += "Format d'importation attendu :\n" ;
				ErrorMsg += "Societe;Sigle;Adresse;Code;Ville;Nom;Prenom;" ;
				ErrorMsg += "Poste;Tel1;Tel2;Mail;Fax;" ;				
			}
			// Reached on both success and failure, so C is never null here.
			return C;
		}
	}
}
