/*
 * Finds the XML elements whose local name matches a subclass's Section, ignoring case, and hands
 * each one to ParseSection. ParseDescendantsAndSelf recurses through child elements in order. It
 * skips any branch that holds no match and stops descending at the first matching element on each
 * path.
 */
using System.Xml.Linq;
using Serilog;

namespace DataMigrator.Cli.Migrators.ConfigMigrator;

public abstract class BaseConfigParser
{
    protected ILogger Logger { get; }
    protected abstract string Section { get; }

    protected abstract void ParseSection(XElement element);

    protected BaseConfigParser(ILogger logger)
    {
        Logger = logger;
    }

    /// <summary>
    /// A matched element is not searched further, so a same-named section nested inside it is not
    /// visited on its own. Sibling matches are each parsed.
    /// </summary>
    public virtual void ParseDescendantsAndSelf(XElement element)
    {
        if (!CanParseSection(element))
        {
            return;
        }

        if (IsSearchedSection(element))
        {
            ParseSection(element);
        }
        else
        {
            foreach (var childElement in element.Elements())
            {
                ParseDescendantsAndSelf(childElement);
            }
        }
    }

    private bool CanParseSection(XElement element)
        => element.DescendantsAndSelf().Any(e => e.Name.LocalName.Equals(Section, StringComparison.InvariantCultureIgnoreCase));

    private bool IsSearchedSection(XElement element)
        => element.Name.LocalName.Equals(Section, StringComparison.InvariantCultureIgnoreCase);

    protected bool TryParseAction(XElement element, out ConfigurationAction action)
    {
        // Matching ignores case. A null element gives a null name, which fails to parse and is
        // logged.
        var isActionValid = Enum.TryParse(element?.Name.LocalName, true, out action);
        if (!isActionValid)
        {
            Logger.Information("Element [{element}] has an unsupported action.",  element?.ToString());
        }

        return isActionValid;
    }
}
