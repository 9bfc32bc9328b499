// Stand-in for the Unity.Collections package: FixedString4096Bytes, NativeArray, NativeList over managed storage.
using System;
using System.Collections;
using System.Collections.Generic;
namespace Unity.Collections
{
    public enum Allocator { Invalid, None, Temp, TempJob, Persistent }
    public enum NativeArrayOptions { UninitializedMemory, ClearMemory }

    public struct FixedString4096Bytes : IEquatable<FixedString4096Bytes>
    {
        string _value;
        /// <summary>
        /// Any length is stored here, unlike the package's type, whose storage has a fixed byte
        /// size.
        /// </summary>
        public FixedString4096Bytes(string source) { _value = source; }
        public static implicit operator FixedString4096Bytes(string s) => new FixedString4096Bytes(s);
        public static bool operator ==(FixedString4096Bytes a, FixedString4096Bytes b) => a.Equals(b);
        public static bool operator !=(FixedString4096Bytes a, FixedString4096Bytes b) => !a.Equals(b);
        public bool Equals(FixedString4096Bytes o) => ToString() == o.ToString();
        public override bool Equals(object o) => o is FixedString4096Bytes f && Equals(f);
        public override int GetHashCode() => ToString().GetHashCode();
        public override string ToString() => _value ?? "";
    }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        T[] _items;
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory) { _items = new T[length]; }
        public NativeArray(T[] array, Allocator allocator) { _items = (T[])array.Clone(); }
        public T this[int i] { get => _items[i]; set => _items[i] = value; }
        public void Dispose() { _items = null; }
        public T[] ToArray() => (T[])_items.Clone();
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_items).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public struct NativeList<T> : IDisposable, IEnumerable<T> where T : struct
    {
        List<T> _items;
        public NativeList(int initialCapacity, Allocator allocator) { _items = new List<T>(initialCapacity); }
        public void Add(T item) => _items.Add(item);
        public void Clear() => _items.Clear();
        public void Dispose() { _items = null; }
        /// <summary>
        /// Copies the items, whereas the package's AsArray is a view of the list's memory; later
        /// list writes do not show here.
        /// </summary>
        public NativeArray<T> AsArray() => new NativeArray<T>(_items.ToArray(), Allocator.None);
        public static implicit operator NativeArray<T>(NativeList<T> list) => list.AsArray();
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
