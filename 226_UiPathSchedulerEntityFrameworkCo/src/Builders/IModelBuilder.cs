/*
 * Lets an EF Core model be configured through one shared Build call.
 */
using Microsoft.EntityFrameworkCore;

namespace UiPath.Scheduler.EntityFrameworkCore.Builders
{
    public interface IModelBuilder
    {
        void Build(ModelBuilder modelBuilder);
    }
}
