namespace System.Activities.DesignViewModels
{
    internal class ValueSettings
    {
        // those must exist in this class in order to provide both access using the DesignFilterCondition.Value or the FilterMode
        private Type _valueType;
        private IDataSource _vaDataSource;

        internal FilterMode Mode { get; set; }

        internal Type ValueType
        {
            get => _valueType;

            set
            {
                Mode = FilterMode.Argument;
                _valueType = value;
                _vaDataSource = null;
            }
        }

        public IDataSource DataSource
        {
            get => _vaDataSource;

            set
            {
                Mode = FilterMode.DataSource;
                _vaDataSource = value;
                _valueType = null;
            }
        }

        /// <summary>
        /// Leaves any type or data source in place; only Mode changes.
        /// </summary>
        public void NotNeeded()
        {
            Mode = FilterMode.NoValue;
        }
    }

}
