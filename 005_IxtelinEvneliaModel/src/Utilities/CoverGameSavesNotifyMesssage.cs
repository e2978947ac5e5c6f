/*
 * Message object holding one state, Beginning or Ended, set through the constructor and readable
 * or replaceable through State.
 */
namespace Ixtelin.Evnelia.Model.Utilities
{
    public class CoverGameSavesNotifyMesssage
    {

        public enum CoverState { Beginning, Ended }

        public CoverState State { get; set; }

        public CoverGameSavesNotifyMesssage(CoverState coverState)
        {
            this.State = coverState;
        }
    }
}
