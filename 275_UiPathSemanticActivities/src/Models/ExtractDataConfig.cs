/*
 * Config data whose entries are ExtractDataConfigEntry items, with all behaviour inherited from
 * BaseDataConfig.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal class ExtractDataConfig : BaseDataConfig<ExtractDataConfigEntry>
    {
    }
}
