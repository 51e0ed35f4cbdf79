using System;
using System.Windows.Forms;

namespace GsmLib
{
    /// <summary>
    /// Action possible
    /// </summary>
    public enum Action { 
        /// <summary>
        /// Entrée en stock
        /// </summary>
    In, 
        /// <summary>
        /// Sortie de stock
        /// </summary>
        Out, 
        /// <summary>
        /// Modification
        /// </summary>
        Modif, 
        /// <summary>
        /// Nouveau produit
        /// </summary>
        New, 
        /// <summary>
        /// action suivante d'entrée en stock
        /// </summary>
        NextIn, 
        /// <summary>
        /// Action suivante de sortie de stock
        /// </summary>
        NextOut };

    /// <summary>
    /// Contract for a product dialog: Set hands it a product and an Action mode, GetProduct and
    /// GetComment read its values back, and SetCUMP passes a flag.
    /// </summary>
    interface FormInterface
    {
        void Set(CProduct Prod, Action Mode);

        DialogResult ShowDialog();

        void SetComment(string str);

        string GetComment();

        CProduct GetProduct();

        void SetCUMP(bool cu);
    }
}
