/*
 * Abstract UserControl with only a protected constructor; subclasses supply all content.
 */
using System.Windows.Controls;

namespace ASSIST_Plus.Controls
{
    public abstract class DeckContentControl_Side_Base : UserControl
    {
        protected DeckContentControl_Side_Base()
        {
        }
    }
}
