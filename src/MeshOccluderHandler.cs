/*
 * Runs occlusion checks for registered MeshOccluders in round-robin batches across frames,
 * starting only once more than 100 have registered. Each frame it processes count /
 * objectsPerFrameRatio occluders from a shared cursor. When isWorking is true it raycasts from the
 * active player; when false it forces renderers visible. After a full pass it waits until the
 * player moves distanceBeforeCheck from the position recorded at the start of that pass.
 * SpeedUpProcess and ChangeState restart the pass with a larger batch multiplier, which resets
 * when the pass ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class MeshOccluderHandler : MonoBehaviour
    {
        private List<MeshOccluder> _meshOccluders = new List<MeshOccluder>();

        [Tooltip("The number of objects handled per frame will be this variable divided by the number of objects to occlude. The more mesh to occlude, the more objects will be handled per frame")]
        public int objectsPerFrameRatio = 15;
        /// <summary>
        /// Occluders with fewer renderers than this are never added to the list.
        /// </summary>
        public int minRenderersToBeRegistered = 10;
        /// <summary>
        /// Cursor into _meshOccluders that persists between frames; RemoveFromMeshOccluders keeps
        /// it aligned.
        /// </summary>
        private int _currentIndexOfOccluders = 0;
        public bool isWorking = false;
        private int _startOnlyWhenMoreThanXObjects = 100;
        public float distanceBeforeCheck;

        private GameObject _playerObject;
        private static int _occlusionMask;

        /// <summary>
        /// Batch multiplier set by SpeedUpProcess and reset to 1 at the end of each pass.
        /// </summary>
        private int _increaseMultiplierOfRefresh = 1;
        /// <summary>
        /// Player position recorded at the start of the current pass.
        /// </summary>
        private Vector3 _lastCheckedPosition;

        private void Start()
        {
            _occlusionMask = LayerMask.GetMask("Occlusion");
        }

        private void Update()
        {
            if (_meshOccluders.Count <= _startOnlyWhenMoreThanXObjects)
                return;

            // Once the threshold is crossed it drops to zero, so processing continues even if
            // occluders are later removed.
            _startOnlyWhenMoreThanXObjects = 0;

            if (_playerObject == null)
            {
                PlayersManager playersManager = Managers.GetManager<PlayersManager>();
                if (playersManager == null)
                    return;

                if (playersManager.GetActivePlayerController() == null)
                    return;

                _playerObject = playersManager.GetActivePlayerController().gameObject;
            }

            if (_playerObject == null)
                return;

            Vector3 playerPosition = _playerObject.transform.position;

            bool isPlayerStill = Vector3.Distance(_lastCheckedPosition, playerPosition) < distanceBeforeCheck;

            // A cursor of 0 means a pass has just finished; the next pass begins only after the
            // player moves.
            if (isWorking && _currentIndexOfOccluders == 0 && isPlayerStill)
            {
                return;
            }

            // This uses integer division. For example, 300 occluders with a ratio of 15 give 20
            // per frame, or 100 after SpeedUpProcess(5). With fewer than 15 occluders the result
            // is 0 and nothing is processed that frame.
            int objectsThisFrame = (_meshOccluders.Count / objectsPerFrameRatio) * _increaseMultiplierOfRefresh;
            ProcessSomeRenderers(objectsThisFrame, playerPosition);

        }

        private void ProcessSomeRenderers(int objectsThisFrame, Vector3 position)
        {
            if (_currentIndexOfOccluders >= _meshOccluders.Count)
            {
                _currentIndexOfOccluders = 0;
            }

            if (_meshOccluders.Count == 0)
                return;

            // Recording the position at the start of the pass makes the movement check in Update
            // measure from here.
            if (_currentIndexOfOccluders == 0)
                _lastCheckedPosition = _playerObject.transform.position;

            for (int i = 0; i < objectsThisFrame; i++)
            {
                if (_meshOccluders[_currentIndexOfOccluders] != null)
                {
                    if (isWorking)
                    {
                        _meshOccluders[_currentIndexOfOccluders].TryToOcclude(position, _occlusionMask);
                    }
                    else
                    {
                        _meshOccluders[_currentIndexOfOccluders].SetRenderersStatus(true);
                    }

                    _currentIndexOfOccluders++;
                }
                else
                {
                    // Destroyed entries are removed without advancing the cursor, because the next
                    // occluder shifts into this index.
                    _meshOccluders.RemoveAt(_currentIndexOfOccluders);
                }

                // Wrapping ends the pass: the cursor returns to 0, the multiplier to 1, and the
                // loop stops even if batch budget remains.
                if (_currentIndexOfOccluders >= _meshOccluders.Count)
                {
                    _increaseMultiplierOfRefresh = 1;
                    _currentIndexOfOccluders = 0;
                    break;
                }
            }
        }

        public void AddToMeshOccluders(MeshOccluder meshOcluder, List<MeshRenderer> renderers)
        {
            if (renderers.Count < minRenderersToBeRegistered)
                return;

            _meshOccluders.Add(meshOcluder);
        }

        public void RemoveFromMeshOccluders(MeshOccluder meshOcluder)
        {
            int index = _meshOccluders.IndexOf(meshOcluder);
            if (index < 0)
                return;

            // Keeps the cursor on the same next occluder after the list shifts down.
            if (index < _currentIndexOfOccluders)
                _currentIndexOfOccluders--;

            _meshOccluders.RemoveAt(index);
        }

        public void SpeedUpProcess(int multiplier)
        {
            _increaseMultiplierOfRefresh = multiplier;
            // A zero position makes the player count as moved unless within distanceBeforeCheck of
            // the origin, so a new pass starts at once.
            _lastCheckedPosition = Vector3.zero;
            _currentIndexOfOccluders = 0;
        }

        public void ChangeState(bool enabled)
        {
            // Turning the handler off also runs a fast pass, which sets every renderer visible
            // again.
            SpeedUpProcess(5);
            isWorking = enabled;
        }
    }
}
