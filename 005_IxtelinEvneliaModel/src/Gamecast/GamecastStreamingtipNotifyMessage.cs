/*
 * Message with a single show-tip flag, which stays false until a caller sets it.
 */
namespace Ixtelin.Evnelia.Model.Gamecast
{
    public class GamecastStreamingtipNotifyMessage
    {
        public bool IsShowTip { get; set; }

        public GamecastStreamingtipNotifyMessage()
        {

        }
    }
}
