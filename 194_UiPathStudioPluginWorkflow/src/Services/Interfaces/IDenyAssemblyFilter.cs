using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
   /// <summary>
   /// Provides filtering for referenced assemblies
   /// </summary>
   internal interface IDenyAssemblyFilter : IBrowsableAssemblyFilter
   {
      /// <summary>
      /// Hidden assemblies are filtered out of the referenced assemblies that can be browsed;
      /// ShowAssembly makes one browsable again.
      /// </summary>
      void HideAssembly(System.Reflection.Assembly assembly);
      void ShowAssembly(System.Reflection.Assembly assembly);
   }
}
