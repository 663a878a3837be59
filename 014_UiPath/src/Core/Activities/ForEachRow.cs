/*
 * Loops over the rows of a DataTable by reusing ForEach<DataRow>. DataTable is registered as a
 * required In argument before the base metadata is cached. SetValues then passes the table's Rows
 * collection to the base Values argument. The default body exposes each row as "row" inside an
 * empty Sequence.
 */
using System.Activities;
using System.Activities.DynamicUpdate;
using System.Activities.Statements;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace UiPath.Core.Activities
{
    public class ForEachRow : ForEach<DataRow>
    {
        [RequiredArgument]
        public InArgument<DataTable> DataTable { get; set; }


        public ForEachRow() : base()
        {
            this.valueEnumerator = new Variable<IEnumerator>();
            this.Body = new ActivityAction<DataRow>
            {
                Argument = new DelegateInArgument<DataRow> { Name = "row" },
                Handler = new Sequence {DisplayName= "Body"}
            };
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            RuntimeArgument dataTableArgument = new RuntimeArgument("DataTable", typeof(DataTable), ArgumentDirection.In, true);
            metadata.Bind(this.DataTable, dataTableArgument);
            metadata.AddArgument(dataTableArgument);
            
            // Runs after DataTable is added, so the base class caches its own metadata alongside
            // this argument.
            base.CacheMetadata(metadata);
        }

        protected override void SetValues(NativeActivityContext context)
        {
            DataTable value = DataTable.Get(context);
            // A null table returns early without assigning Values.
            if (value == null)
                return;
            Values.Set(context, value.Rows);
        }

    }
}
