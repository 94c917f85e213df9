/*
 * Wraps a fixed-size array with 1-based indexing, so that index 1 reads element 0 and index Length
 * reads the last element. Building from an array, ToArray and Clone each copy the element array,
 * so no caller shares the backing storage.
 */
namespace Talrarel.Globals.Processing
{
    public class MatlabArray<T>
    {
        private readonly T[] _values;

        public MatlabArray(int size)
        {
            _values = new T[size];
        }

        public MatlabArray(int size, T value)
        {
            _values = new T[size];
            for (int i = 0; i < size; i++)
            {
                _values[i] = value;
            }
        }

        public MatlabArray(T[] values)
        {
            _values = (T[])values.Clone();
        }

        public T[] ToArray()
        {
            return (T[])_values.Clone();
        }

        public int Length
        {
            get { return _values.Length; }
        }

        public T this[int index]
        {
            get
            {
                return _values[index - 1];
            }
            set
            {
                _values[index - 1] = value;
            }
        }

        public MatlabArray<T> Clone()
        {
            return new MatlabArray<T>(_values);
        }
    }
}
