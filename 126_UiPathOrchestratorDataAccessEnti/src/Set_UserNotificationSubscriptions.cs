/*
 * Up inserts one subscription row per active user for each name in
 * NotificationNames.AllSubscribable, so three users and two names give six rows; Down empties the
 * table.
 */
using System.Data.Entity.Migrations;
using UiPath.Orchestrator.Core.Alerts;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public partial class Set_UserNotificationSubscriptions : DbMigration
    {
        public override void Up()
        {
            foreach (var notification in NotificationNames.AllSubscribable)
                Sql(string.Format(_insertNotificationSubscription, notification));
        }

        public override void Down()
        {
            Sql(_clearAllNotificationSubscriptions);
        }

        /// <summary>
        /// The doubled braces survive interpolation as {0}, which string.Format fills with the
        /// name; only users with a TenantId and IsDeleted = 0 get a row.
        /// </summary>
        private readonly string _insertNotificationSubscription = $@"INSERT INTO [NotificationSubscriptions] (Id, TenantId, UserId, NotificationName, CreationTime)
                SELECT NEWID(), Users.TenantId, Users.Id, '{{0}}', GETUTCDATE()
                FROM [Users]
                WHERE TenantId IS NOT NULL AND IsDeleted = 0";

        /// <summary>
        /// Truncation removes every subscription, including rows that Up did not insert.
        /// </summary>
        private readonly string _clearAllNotificationSubscriptions = $@"TRUNCATE TABLE [NotificationSubscriptions]";
    }
}
