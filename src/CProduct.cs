/*
 * Builds a product record from one semicolon-separated text line. FromText creates a product and
 * calls Init to clear it and set the shared Tellavia value. It then copies columns into fields in
 * a fixed order and skips any column the line lacks. A conversion failure is caught, ErrorMsg then
 * describes the line and the field being read, and null is returned. ErrorMsg and Tellavia are
 * static, so they are shared across all instances and calls.
 */
using System;
using Solti;

namespace GsmLib
{
	/// <summary>
	/// Classe CProduct.
	/// </summary>
	public class CProduct
	{
		public int         Id;
		public string		Reference;
		public string		Famille;
		public string		Designation;
		public string		Fournisseur;
		public decimal		Quantite;
		public decimal		Mini;
		public string		Emplacement;
		public decimal		PUA;
		public decimal		TotalAchat;
		public decimal		PUV;
		public decimal		TotalVente;
		public decimal		Provisions;
		public DateTime     EntreeDate;
		public decimal		EntreePrix;
		public DateTime     SortieDate;
		public decimal		SortiePrix;
		public decimal      Facture;
		public string		User;
		public string		Site;
		public string		Comment;		// Commentaire
		public DateTime		Date;			// date création
		public DateTime		Facturation;	// date facturation

		/// <summary>
		/// Clears the text and amount fields but not Id, Comment or any DateTime field.
		/// </summary>
		public void	Init( int Tellavia )
		{
			Reference		= "";
			Famille			= "";
			Designation		= "";
			Fournisseur		= "";
			Quantite		= 0;
			Mini			= 0;
			Emplacement		= "";
			PUA				= 0;
			TotalAchat		= 0;
			PUV				= 0;
			TotalVente		= 0;
			Provisions		= 0;
			User			= "";
			Site			= "";
			EntreePrix		= 0;
			SortiePrix		= 0;
			Facture			= 0;
			// Tellavia is static, so this value is shared by every CProduct, not just this one.
			CProduct.Tellavia	= Tellavia;
		}

		/// <summary>
		/// Written only when parsing fails and never cleared here, so after a later success it
		/// still holds the last error.
		/// </summary>
		public static    string	ErrorMsg = "";
		/// <summary>
		/// FromText reads its own Tellavia parameter, which hides this field inside that method.
		/// </summary>
		public static    int	Tellavia = 0;

	
		static public CProduct FromText(string Line, int Num, int Tellavia )
		{
	
			string SousChamp = "";
			CProduct P = new CProduct();
			P.Init( Tellavia );

			// Example: "Vis;R1;Vis 4mm;F1;10;2;A1" fills the seven leading fields; with Tellavia 0
			// the four price fields stay 0 because their columns are absent.
			string [] Parts = Line.Split(';');
			if (Parts.Length==0)
			{
				return null;
			}
			try
			{
				// N is the column index, advanced after each field whether or not the column
				// existed, so every field keeps its fixed position.
				int N = 0;
				// SousChamp is set before each field is read so the catch block can name the field
				// that failed.
				SousChamp = "Famille incorrecte";
				if (Parts.Length>N)
				{
					P.Famille     = Parts[N];
				}
				N++;

				if( Tellavia == 0 ) 
				{
					SousChamp         = "Reférence incorrecte";
				}
				if (Parts.Length>N)
				{
					P.Reference     = Parts[N];
				}
				N++;
				
				SousChamp         = "Désignation incorrecte";
				if (Parts.Length>N)
				{
					P.Designation     = Parts[N];
				}
				N++;
				
				SousChamp         = "Fournisseur incorrect";
				if (Parts.Length>N)
				{
					P.Fournisseur     = Parts[N];
				}
				N++;
				
				SousChamp         = "Quantité incorrecte";
				if (Parts.Length>N)
				{
					// Convert.ToDecimal uses the current culture's number format and throws on
					// empty or non-numeric text, which fails the whole line.
					P.Quantite        = Convert.ToDecimal(Parts[N]);
				}
				N++;

				SousChamp         = "Quantité minimum incorrecte";
				if (Parts.Length>N)
				{
					P.Mini            = Convert.ToDecimal(Parts[N]);
				}
				N++;
				
				SousChamp         = "Emplacement incorrect";
				if (Parts.Length>N)
				{
					P.Emplacement     = Parts[N];
				}
				N++;

				// Purchase and sale prices (fields 8 to 11) are read only when Tellavia is 0.
				// Otherwise any further columns are ignored.
				if( Tellavia == 0 ) 
				{
					SousChamp         = "Prix unitaire achat incorrect";
					if (Parts.Length>N)
					{
						P.PUA             = Tools.ConvToDecimal2(Parts[N]);
					}
					N++;
				

					SousChamp         = "Total achat incorrect";
					if (Parts.Length>N)
					{
						P.TotalAchat      = Tools.ConvToDecimal2(Parts[N]);
					}
					N++;

					SousChamp         = "Prix unitaire vente incorrect";
					if (Parts.Length>N)
					{
						P.PUV             = Tools.ConvToDecimal2(Parts[N]);
					}
					N++;
				
					SousChamp         = "Total vente incorrect";
					if (Parts.Length>N)
					{
						P.TotalVente        = Tools.ConvToDecimal2(Parts[N]);
					}
					SousChamp=null;
				}
				
			}
			catch
			{
				// Message layout: line number, the raw line, the failing field, then the expected
				// column order. The price columns are listed only when Tellavia is 0.
				ErrorMsg = "Format incorrect ligne " + Num.ToString() + "\n";
				ErrorMsg = ErrorMsg + Line + "\r\n";
				ErrorMsg = ErrorMsg + SousChamp + "\r\n" + "\r\n";
				ErrorMsg += "Format d'importation attendu :\n" ;
				ErrorMsg += "Famille;Reference;Designation;Fournisseur;Quantite;Mini;Emplacement;" ;
				if( Tellavia == 0 ) 
				{
					ErrorMsg += "PUA;TotalAchat;PUV;TotalVente;" ;
				}
				// On failure the caller gets null and must read ErrorMsg for the reason.
				P = null;
			}
			return P;
		}
	} // class CProduct

} //namespace
