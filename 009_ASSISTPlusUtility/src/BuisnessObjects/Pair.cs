using System;
using System.Resources;
using System.Xml.Serialization;
using ASSIST_Plus.Logic.BuisnessObjects;

namespace ASSIST_Plus.Utility.BuisnessObjects
{
    public class Pair<T1, T2, T3> : Pair<T1, T2>
    {
        private T3 _item3;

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
        /// <param name="item3">The value of the new object's Item3 property.</param>
        public Pair(T1 item1, T2 item2, T3 item3)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the third item.
        /// </summary>
        [XmlAttribute]
        public T3 Item3
        {
            get { return _item3; }
            set
            {
                // Equal values raise no PropertyChanged, which keeps bound views from refreshing
                // needlessly.
                if (Equals(_item3, value))
                {
                    return;
                }
                _item3 = value;
                OnPropertyChanged("Item3");
            }
        }

        #endregion

        #region Public Methods

        public override bool Equals(object obj)
        {
            return base.Equals(obj) && Equals(Item3, ((Pair<T1, T2, T3>)obj).Item3);
        }

        public override int GetHashCode()
        {
            return (Item1?.GetHashCode() ?? 1) ^ (Item2?.GetHashCode() ?? 1) ^ (Item3?.GetHashCode() ?? 1);
        }

        public override string ToString()
        {
            return string.Format("({0},{1},{2})", Item1, Item2, Item3);
        }

        /// <summary>
        /// The base disposes the first two items first, then Item3 is disposed if it can be and
        /// reset to default.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (Item3 is IDisposable item3disposeable)
            {
                item3disposeable.DisposeIfNotNull();
            }
            Item3 = default(T3);
        }

        #endregion
    }
}
