using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The player's multitool: its state (Build by default, or Deconstruct), shown on its screen with
    /// a sound at each change, and its mining part.
    /// </summary>
    public class PlayerMultitool : MonoBehaviour
    {
        public MultiToolMine multiToolMine;
        public MultiToolScreen multiToolScreen;

        private DataConfig.MultiToolState _state = DataConfig.MultiToolState.Build;

        void Start()
        {
            multiToolScreen.SetState(_state);
        }

        public DataConfig.MultiToolState GetState()
        {
            return _state;
        }

        public void SetState(DataConfig.MultiToolState state)
        {
            if (state == _state)
            {
                return;
            }
            _state = state;
            multiToolScreen.SetState(state);
            GetComponent<PlayerAudio>().PlayChangeTool();
        }

        public MultiToolMine GetMultiToolMine()
        {
            return multiToolMine;
        }
    }
}
