using System.Data.Entity;

namespace UiPath.Scheduler.EntityFramework.Builders
{
    /// <summary>
    /// Applies one entity mapping to an EF6 model; Build is called while the context builds its
    /// model.
    /// </summary>
    public interface IModelBuilder
    {
        void Build(DbModelBuilder modelBuilder);
    }
}
