/*
 * A page of values together with the total count across all pages.
 */
using System.ComponentModel.DataAnnotations;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog.Models;

public class PageInfoDto<T>
{
    [Required]
    public int Count { get; set; }

    [Required]
    public IList<T> Values { get; set; } = new List<T>();
}
