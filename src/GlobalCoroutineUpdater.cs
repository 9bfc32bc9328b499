using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// This class is used to avoid to have multiple coroutines for each script
    /// A coroutine is started only once in the TT Manager then each time a script is created
    /// The coroutine is updated and the script is added to the list
    /// If the script if destroyed then the script is removed from the list
    /// If the list is empty the coroutine is stopped
    /// Implemented functions will run once per frame
    /// </summary>
    public class GlobalCoroutineUpdater<T, TT> : MonoBehaviour where T : GlobalCoroutineUpdater<T, TT> where TT : MonoBehaviour
    {
        /// <summary>
        /// Set whenever a component is added or removed. The loop checks it after each yield and
        /// starts a new pass, because the set may have changed while the foreach was paused.
        /// </summary>
        private static bool _loopModified = false;
        private static Coroutine _coroutine = null;
        private static HashSet<T> _components = null;
        protected static int _componentsCount
        {
            get
            {
                if (_components == null) return 0;
                return _components.Count;
            }
        }
        /// <summary>
        /// The loop updates at most this many components, then yields until the next frame.
        /// </summary>
        protected static int _numUpdatesPerFrame = 30;

        private void Start()
        {
            // Only the first instance creates the shared set and starts the single coroutine on
            // the TT manager. Later instances just join the set.
            if (_components == null)
            {
                _components = new HashSet<T>();
                _coroutine = Managers.GetManager<TT>().StartCoroutine(UpdateGlobalCoroutine());
                StartStaticImpl();
            }

            _components.Add(this as T);
            GlobalCoroutineUpdater<T, TT>._loopModified = true;
            StartImpl();
        }

        private void OnDestroy()
        {
            if (_components != null)
            {
                _components.Remove(this as T);
                // When the last component leaves, the statics are reset so the next Start begins a
                // new set and coroutine.
                if (_components.Count == 0)
                {
                    //Check Manager is destroy
                    if (gameObject.scene.isLoaded && _coroutine != null && Managers.GetManager<TT>() != null)
                    {
                        Managers.GetManager<TT>().StopCoroutine(_coroutine);
                    }
                    _coroutine = null;
                    _components = null;
                }
            }

            GlobalCoroutineUpdater<T, TT>._loopModified = true;
            OnDestroyImpl();
        }

        private IEnumerator UpdateGlobalCoroutine()
        {
            while (true)
            {
                if (ShouldStopCoroutine())
                {
                    break;
                }

                if (_components != null)
                {
                    if (IsUpdateReady())
                    {
                        int count = 0;
                        // Cleared before each pass. Any Start or OnDestroy during a later yield
                        // sets it again.
                        _loopModified = false;
                        PreUpdateComponents();
                        foreach (T data in _components)
                        {
                            // A destroyed Unity object compares equal to null until its OnDestroy
                            // removes it from the set.
                            if (data != null)
                            {
                                data.UpdateComponent();
                            }

                            count++;
                            // For example, 70 components at 30 per frame are updated as 30, 30 and
                            // 10, each batch in its own frame.
                            if (count == _numUpdatesPerFrame)
                            {
                                yield return null;
                                count = 0;
                                if (GlobalCoroutineUpdater<T, TT>._loopModified)
                                {
                                    break;
                                }
                                // Runs again before every batch, not only once per pass.
                                PreUpdateComponents();
                            }
                        }
                    }
                }
                yield return null;
            }
        }

        protected virtual void StartImpl()
        {
            //Nothing to do
        }

        protected virtual void StartStaticImpl()
        {
            //Nothing to do
        }

        protected virtual void OnDestroyImpl()
        {
            //Nothing to do
        }

        protected virtual bool ShouldStopCoroutine()
        {
            return false;
        }

        protected virtual bool IsUpdateReady()
        {
            return true;
        }

        protected virtual void UpdateComponent()
        {
            //Nothing to do
        }

        protected virtual void PreUpdateComponents()
        {
            //Nothing to do
        }
    }
}
