// Stand-in for Netcode for GameObjects: network variables and lists holding the host's value, with change events.
using System;
using System.Collections;
using System.Collections.Generic;
namespace Unity.Netcode
{
    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    [Serializable]
    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);
        [NonSerialized] public OnValueChangedDelegate OnValueChanged;
        T _value;

        /// <summary>
        /// Both permissions are ignored here, so any caller may read or write; Netcode enforces
        /// them.
        /// </summary>
        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
            => _value = value;

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                    return;
                var previous = _value;
                _value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    /// <summary>
    /// Carries no data here; Netcode's event reports the change type, index and values.
    /// </summary>
    public struct NetworkListEvent<T> { }

    public class NetworkList<T> : IEnumerable<T>
    {
        public delegate void OnListChangedDelegate(NetworkListEvent<T> changeEvent);
        public event OnListChangedDelegate OnListChanged;
        readonly List<T> _list = new List<T>();

        public NetworkList() { }

        void Raise() => OnListChanged?.Invoke(new NetworkListEvent<T>());

        public int Count => _list.Count;

        public T this[int index]
        {
            get => _list[index];
            set
            {
                var previous = _list[index];
                _list[index] = value;
                if (!EqualityComparer<T>.Default.Equals(previous, value))
                    Raise();
            }
        }

        public void Add(T item)
        {
            _list.Add(item);
            Raise();
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
            Raise();
        }

        public int IndexOf(T item) => _list.IndexOf(item);
        public bool Contains(T item) => _list.Contains(item);
        public IEnumerator<T> GetEnumerator() => _list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
