/*
 * Message-step view that forwards the host's Loaded and Unloaded calls to its three message-line
 * inputs and its message-type input, always in the same order, and disposes all four in Dispose.
 */
using System;
using System.Windows.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Views.MainContent.MethodsContent
{
    /// <summary>
    /// Interaction logic for MessageView.xaml: the message lines and type of the step (DataContext).
    /// </summary>
    public partial class MessageView : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Constructor

        public MessageView()
        {
            InitializeComponent();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Each call goes through an explicit interface cast, so every one of the four named
        /// children must implement IExtendedLifecycle or the cast throws.
        /// </summary>
        void IExtendedLifecycle.Loaded()
        {
            ((IExtendedLifecycle)Message1).Loaded();
            ((IExtendedLifecycle)Message2).Loaded();
            ((IExtendedLifecycle)Message3).Loaded();
            ((IExtendedLifecycle)MessageType).Loaded();
        }

        void IExtendedLifecycle.Unloaded()
        {
            ((IExtendedLifecycle)Message1).Unloaded();
            ((IExtendedLifecycle)Message2).Unloaded();
            ((IExtendedLifecycle)Message3).Unloaded();
            ((IExtendedLifecycle)MessageType).Unloaded();
        }

        public void Dispose()
        {
            Message1.DisposeIfNotNull();
            Message2.DisposeIfNotNull();
            Message3.DisposeIfNotNull();
            MessageType.DisposeIfNotNull();
        }

        #endregion
    }
}
