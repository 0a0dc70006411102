// Stand-in for Telerik UI for WPF (Telerik.Windows.DragDrop): the payload a drag carries.
namespace Telerik.Windows.DragDrop
{
    using System.Windows;

    /// <summary>
    /// Data of a drag, stored under format names.
    /// </summary>
    public interface IDragPayload
    {
        void SetData(string format, object data);
    }

    /// <summary>
    /// Creates payloads and reads data back from what a drop receives.
    /// </summary>
    public static class DragDropPayloadManager
    {
        /// <summary>
        /// A new, empty payload; no data converter is used.
        /// </summary>
        public static IDragPayload GeneratePayload(object dataConverter)
        {
            return new DragPayload();
        }

        /// <summary>
        /// The data stored under the format, or null.
        /// </summary>
        public static object GetDataFromObject(object draggedData, string format)
        {
            IDataObject data = draggedData is DragPayload payload ? payload.Data : draggedData as IDataObject;
            return data != null && data.GetDataPresent(format) ? data.GetData(format) : null;
        }

        internal sealed class DragPayload : IDragPayload
        {
            public DataObject Data { get; } = new DataObject();

            public void SetData(string format, object data)
            {
                Data.SetData(format, data);
            }
        }
    }
}
