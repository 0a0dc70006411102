/*
 * Pairs an object with the DependencyObject passed alongside it and a CanDrop flag, raising
 * PropertyChanged only when a value really changes. Item and Source are set once by the
 * constructor through private setters, so only CanDrop can be changed from outside, and bound
 * views follow that change.
 */
namespace ASSIST_Plus.Behavior
{
    using System;
    using System.ComponentModel;

    using System.Windows;

    public class DragNDropContainer : INotifyPropertyChanged
    {
        private object _item;
        private DependencyObject _source;
        private bool _canDrop;

        public DragNDropContainer(object item, DependencyObject source)
        {
            this.Item = item;
            this.Source = source;
        }

        public object Item
        {
            get
            {
                return this._item;
            }

            private set
            {
                // object.Equals accepts nulls on either side, so assigning an equal value, or null
                // over null, raises no event.
                if (object.Equals(this._item, value))
                {
                    return;
                }

                this._item = value;
                this.OnPropertyChanged("Item");
            }
        }

        public DependencyObject Source
        {
            get
            {
                return this._source;
            }

            private set
            {
                if (object.Equals(this._source, value))
                {
                    return;
                }

                this._source = value;
                this.OnPropertyChanged("Source");
            }
        }

        public bool CanDrop
        {
            get
            {
                return this._canDrop;
            }

            set
            {
                if (this._canDrop == value)
                {
                    return;
                }

                this._canDrop = value;
                this.OnPropertyChanged("CanDrop");
            }
        }

        /// <summary>
        /// The field target puts NonSerialized on the event's hidden delegate field, so subscribers
        /// are not serialized with the object.
        /// </summary>
        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a handler removed on another thread between the check and the
            // call from causing a null reference.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
