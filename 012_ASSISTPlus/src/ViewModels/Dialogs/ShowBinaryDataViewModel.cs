using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using ASSIST_Plus.Converter;
using ASSIST_Plus.Data.Communication;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Logging;
using SerialInterface.Commands;

namespace ASSIST_Plus.ViewModels.Dialogs
{
    /// <summary>
    /// View model of the binary data window (test mode): writes the open configuration into a
    /// program file in memory, as it is sent to the pipette, and shows its header, its step table
    /// and its bytes.
    /// </summary>
    public class ShowBinaryDataViewModel : INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Bytes shown in one line of <see cref="Content"/>.
        /// </summary>
        private const int BYTES_PER_LINE = 16;

        #endregion

        #region Properties

        private string _header = string.Empty;

        /// <summary>
        /// Size, header and step table of the program file, read back from its bytes.
        /// </summary>
        public string Header
        {
            get { return _header; }
            private set
            {
                _header = value;
                OnPropertyChanged(nameof(Header));
            }
        }

        private string _content = string.Empty;

        /// <summary>
        /// The bytes of the program file: offset, hexadecimal values and ASCII text per line.
        /// </summary>
        public string Content
        {
            get { return _content; }
            private set
            {
                _content = value;
                OnPropertyChanged(nameof(Content));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Schreibt die Programmdatei der aktuellen Konfiguration neu.
        /// </summary>
        public ICommand RefreshCommand { get; }

        #endregion

        public ShowBinaryDataViewModel()
        {
            RefreshCommand = new RelayCommand(Refresh);
            Refresh(null);
        }

        #region Methods

        /// <summary>
        /// Without an open configuration both texts stay empty; a configuration that cannot be
        /// written shows the error instead of the header.
        /// </summary>
        private void Refresh(object obj)
        {
            var config = Globals.Instance.CurrentConfig;
            if (config == null)
            {
                Header = string.Empty;
                Content = string.Empty;
                return;
            }

            try
            {
                byte[] data;
                using (var memStream = new MemoryStream())
                {
                    var writer = new BinaryConverter(config, memStream);
                    writer.WriteBinaryFile();
                    data = memStream.ToArray();
                }

                var program = new ProgramFile(new Command_Fileaccess_ListCustomAssistPlus.MetaData { name = config.DisplayNameOnPipette, size = data.Length }, data);
                ProgramFileConverter.ReadProgramFile(program);
                var header = program.Header;
                var stepTypes = program.ProgramData.Step_Types ?? new ushort[0];
                Header = $"{data.Length} Bytes, Version {header.VialabVersion}.{header.VialabRevision}.{header.VialabSubrevision}, " +
                         $"UUID {header.UUID}, Pipette {header.PipetteId}, Tip {header.TipId}{Environment.NewLine}" +
                         $"Steps ({stepTypes.Length}): {string.Join(", ", stepTypes.Select(t => ((StepTypes)t).ToString()))}";
                Content = ToHexLines(data);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                Header = ex.Message;
                Content = string.Empty;
            }
        }

        /// <summary>
        /// One line per <see cref="BYTES_PER_LINE"/> bytes, e.g. "00000010  00 03 41 ...  ..A...".
        /// </summary>
        private static string ToHexLines(byte[] data)
        {
            var text = new StringBuilder();
            for (int offset = 0; offset < data.Length; offset += BYTES_PER_LINE)
            {
                var line = data.Skip(offset).Take(BYTES_PER_LINE).ToArray();
                text.Append(offset.ToString("X8")).Append("  ")
                    .Append(string.Join(" ", line.Select(b => b.ToString("X2"))).PadRight(BYTES_PER_LINE * 3 - 1)).Append("  ")
                    .AppendLine(new string(line.Select(b => b >= 32 && b < 127 ? (char)b : '.').ToArray()));
            }
            return text.ToString();
        }

        #endregion

        #region INotifyPropertyChanged Member

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
