using System;
using System.Xml.Serialization;
using ASSIST_Plus.Logic.BuisnessObjects;

namespace ASSIST_Plus.Utility.BuisnessObjects
{
    /// <summary>
    /// Two values with change notification; equal when both items are equal.
    /// </summary>
    public class Pair<T1, T2> : ConfigBase
    {
        private T1 _item1;
        private T2 _item2;

        #region Public Constructors

        /// <summary>
        ///     Creates a new Pair object.
        /// </summary>
        public Pair()
        {
        }

        /// <summary>
        ///     Creates a new Pair object from the specified values.
        /// </summary>
        /// <param name="item1">The value of the new object's Item1 property.</param>
        /// <param name="item2">The value of the new object's Item2 property.</param>
        public Pair(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the first item.
        /// </summary>
        [XmlAttribute]
        public T1 Item1
        {
            get { return _item1; }
            set
            {
                if (Equals(_item1, value))
                {
                    return;
                }
                _item1 = value;
                OnPropertyChanged("Item1");
            }
        }

        /// <summary>
        ///     Gets or sets the second item.
        /// </summary>
        [XmlAttribute]
        public T2 Item2
        {
            get { return _item2; }
            set
            {
                if (Equals(_item2, value))
                {
                    return;
                }
                _item2 = value;
                OnPropertyChanged("Item2");
            }
        }

        #endregion

        #region Public Methods

        public override bool Equals(object obj)
        {
            return obj is Pair<T1, T2> other && GetType() == other.GetType() && Equals(Item1, other.Item1) && Equals(Item2, other.Item2);
        }

        public override int GetHashCode()
        {
            return (Item1?.GetHashCode() ?? 1) ^ ((Item2?.GetHashCode() ?? 1) * 397);
        }

        public override string ToString()
        {
            return string.Format("({0},{1})", Item1, Item2);
        }

        /// <summary>
        /// Disposes both items if they can be and resets them to default.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (Item1 is IDisposable item1disposeable)
            {
                item1disposeable.DisposeIfNotNull();
            }
            if (Item2 is IDisposable item2disposeable)
            {
                item2disposeable.DisposeIfNotNull();
            }
            Item1 = default(T1);
            Item2 = default(T2);
        }

        #endregion
    }
}
