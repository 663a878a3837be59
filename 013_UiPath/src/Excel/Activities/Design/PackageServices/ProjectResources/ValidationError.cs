/*
 * Validation message whose error flag and icon key are fixed, with its text exposed through Error
 * and ToString.
 */
using System.Windows;

namespace UiPath.Excel.Activities.Design.PackageServices.ProjectResources
{
    internal class ValidationError
    {
        public bool IsError => true;
        public string IconUri => "InvalidInput";
        public string Error { get; set; }

        public override string ToString() => Error;
    }
}
