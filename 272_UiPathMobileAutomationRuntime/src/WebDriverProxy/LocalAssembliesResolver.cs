/*
 * Narrows Web API's default assembly list by dropping every assembly whose full name contains
 * "Tests"; the match is case-sensitive.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http.Dispatcher;

namespace UiPath.MobileAutomation.Runtime.WebDriverProxy
{
    public class LocalAssembliesResolver : DefaultAssembliesResolver
    {
	    public override ICollection<Assembly> GetAssemblies()
	    {
		    return base.GetAssemblies().Where(a => !a.FullName.Contains("Tests")).ToList();
	    }
    }
}
