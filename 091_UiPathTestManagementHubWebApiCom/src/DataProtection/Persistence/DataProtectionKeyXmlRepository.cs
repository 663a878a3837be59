/*
 * Reads and writes data protection key XML elements through DataProtectionDbContext, with one
 * table row per element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.DataProtection.Repositories;
using Microsoft.EntityFrameworkCore;

namespace UiPath.TestManagementHub.WebApiCommon.DataProtection.Persistence;

public class DataProtectionKeyXmlRepository : IXmlRepository
{
    private readonly DataProtectionDbContext _dbContext;

    public DataProtectionKeyXmlRepository(DataProtectionDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public IReadOnlyCollection<XElement> GetAllElements()
    {
        // Loads every row at once and parses each Xml value. A single malformed row makes
        // XElement.Parse throw, which fails the whole read.
        var query = _dbContext.Keys.Select(x => XElement.Parse(x.Xml)).ToList().AsReadOnly();
        return query;
    }

    public void StoreElement(XElement element, string friendlyName)
    {
        var dataProtectionKey = new DataProtectionKey()
        {
            Xml = element.ToString(SaveOptions.DisableFormatting),
            FriendlyName = friendlyName,
        };
            
        _dbContext.Keys.Add(dataProtectionKey);
        // Saves right away, one round trip per stored key. A repeated friendly name breaks the
        // UC_FriendlyName unique constraint, and SaveChanges throws.
        _dbContext.SaveChanges();
    }
}
