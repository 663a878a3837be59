/*
 * Holds the designer ModelItem for an activity and keeps a PropertyChanged subscription on
 * whichever item is current. The subscription moves with the item, and subclasses react through
 * two empty virtual hooks.
 */
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Excel.Activities.Design.Business.ViewModels
{
    [ExcludeFromCodeCoverage()]
    public class ActivityViewModel : BaseModel
    {
        #region Fields

        private ModelItem _modelItem;

        #endregion

        #region Constructor

        public ActivityViewModel() : base()
        {
        }
        #endregion

        #region Properties

        public ModelItem ModelItem
        {
            get { return _modelItem; }
            set
            {
                // Reassigning the same item is a no-op, so the handler is never attached twice.
                if (_modelItem == value)
                    return;

                // Runs before the field is replaced, so the handler comes off the old item rather
                // than the new one.
                DisconnectModelItem();
                _modelItem = value;

                // Called even when the new item is null, before any subscription to the new item
                // exists.
                OnModelItemChanged();

                if (_modelItem == null)
                    return;

                ConnectModelItem();
            }
        }
        #endregion

        #region Methods

        private void DisconnectModelItem()
        {
            if (_modelItem != null)
            {
                _modelItem.PropertyChanged -= ModelItemOnPropertyChanged;
            }

        }

        private void ConnectModelItem()
        {
            _modelItem.PropertyChanged += ModelItemOnPropertyChanged;
        }

        protected virtual void OnModelItemChanged()
        {

        }

        /// <summary>
        /// Receives property changes of the current ModelItem only; override it to react.
        /// </summary>
        protected virtual void ModelItemOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }
        #endregion
    }
}
