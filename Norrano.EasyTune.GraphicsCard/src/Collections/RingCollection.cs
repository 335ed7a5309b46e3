/*
 * Implements a growable first-in, first-out queue over a circular array. Append writes at tail,
 * Remove takes from head, and both indices wrap to 0 at the array end. size is kept because head
 * equals tail both when the queue is empty and when it is full. When the array is full, Append
 * grows it through the Capacity setter, which copies the items in order to the start of a new
 * array and resets head to 0. The indexer, First, Last and the enumerator all read positions
 * relative to head, so index 0 is the oldest item.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Norrano.EasyTune.GraphicsCard.Collections
{
    public class RingCollection<T> : IEnumerable<T>, IEnumerable
    {
        /// <summary>
        /// Starts with a zero-length array, so the first Append grows it to 8 slots.
        /// </summary>
        public RingCollection()
            : this(0)
        {
        }

        /// <summary>
        /// Capacity is the initial array length; a negative value throws before any field is set.
        /// </summary>
        public RingCollection(int capacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException("capacity");
            }

            array = new T[capacity];
            head = 0;
            tail = 0;
            size = 0;
        }

        /// <summary>
        /// Length of the backing array, not the item count.
        /// </summary>
        public int Capacity
        {
            get
            {
                return array.Length;
            }

            // Copies the live items, oldest first, into a new array of the given length and
            // rebases head to 0. When head < tail the items form one run; otherwise they wrap, so
            // the run from head to the end is copied before the run 0..tail. Example: length 8,
            // head 6, tail 2, size 4 copies slots 6–7 and then 0–1 into slots 0–3, giving tail 4.
            set
            {
                T[] destinationArray = new T[value];
                if (size > 0)
                {
                    if (head < tail)
                    {
                        Array.Copy(array, head, destinationArray, 0, size);
                    }
                    else
                    {
                        Array.Copy(array, head, destinationArray, 0, array.Length - head);
                        Array.Copy(array, 0, destinationArray, array.Length - head, tail);
                    }
                }

                array = destinationArray;
                head = 0;
                // When the new array is exactly full, the next write slot wraps to 0 instead of
                // pointing past the end.
                tail = ((size == value) ? 0 : size);
            }
        }

        /// <summary>
        /// Zeroes only the occupied slots so the array drops its references; the wrapped branch
        /// also covers the full case where head equals tail.
        /// </summary>
        public void Clear()
        {
            if (head < tail)
            {
                Array.Clear(array, head, size);
            }
            else
            {
                Array.Clear(array, 0, tail);
                Array.Clear(array, head, array.Length - head);
            }

            head = 0;
            tail = 0;
            size = 0;
        }

        public void Append(T item)
        {
            // Growth is 1.5 times the length but at least 8 more slots: 0 becomes 8, 8 becomes 16,
            // 16 becomes 24, and 24 becomes 36.
            if (size == array.Length)
            {
                int capacity = array.Length * 3 / 2;
                if (capacity < array.Length + 8)
                {
                    capacity = array.Length + 8;
                }
                Capacity = capacity;
            }

            array[tail] = item;
            tail = ((tail + 1 == array.Length) ? 0 : (tail + 1));
            size++;
        }

        /// <summary>
        /// Takes the oldest item; an empty collection throws InvalidOperationException.
        /// </summary>
        public T Remove()
        {
            if (size == 0)
            {
                throw new InvalidOperationException();
            }
            T result = array[head];
            // Clearing the vacated slot releases the reference the array held.
            array[head] = default(T);
            head = ((head + 1 == array.Length) ? 0 : (head + 1));
            size--;
            return result;
        }

        public int Count
        {
            get { return size; }
        }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= size)
                {
                    throw new IndexOutOfRangeException();
                }
                // Maps a logical index to a physical slot offset from head, wrapping once: head 6,
                // length 8 and index 3 give 9, then slot 1.
                int slot = head + index;
                if (slot >= array.Length)
                {
                    slot -= array.Length;
                }
                return array[slot];
            }

            set
            {
                if (index < 0 || index >= size)
                {
                    throw new IndexOutOfRangeException();
                }
                int slot = head + index;
                if (slot >= array.Length)
                {
                    slot -= array.Length;
                }
                array[slot] = value;
            }
        }

        /// <summary>
        /// The oldest item, at head; an empty collection throws on get or set.
        /// </summary>
        public T First
        {
            get
            {
                if (size == 0)
                {
                    throw new InvalidOperationException();
                }
                return array[head];
            }

            set
            {
                if (size == 0)
                {
                    throw new InvalidOperationException();
                }
                array[head] = value;
            }
        }

        public T Last
        {
            get
            {
                if (size == 0)
                {
                    throw new InvalidOperationException();
                }
                // The newest item sits just before tail; tail 0 means it is in the array's last
                // slot.
                return array[((tail == 0) ? array.Length : tail) - 1];
            }

            set
            {
                if (size == 0)
                {
                    throw new InvalidOperationException();
                }
                array[((tail == 0) ? array.Length : tail) - 1] = value;
            }
        }

        /// <summary>
        /// Both GetEnumerator forms are explicit, so a foreach over the collection gets the struct
        /// boxed as IEnumerator&lt;T&gt;.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this);
        }

        private T[] array;
        /// <summary>
        /// Slot of the oldest item.
        /// </summary>
        private int head;
        /// <summary>
        /// Slot the next Append writes; it equals head both when the queue is empty and when it is
        /// full.
        /// </summary>
        private int tail;
        /// <summary>
        /// Item count; this is the only way to tell empty from full.
        /// </summary>
        private int size;

        /// <summary>
        /// Walks indices 0..size-1 through the collection's indexer; index -1 means before the
        /// start and -2 means finished or disposed.
        /// </summary>
        private struct Enumerator : IEnumerator<T>, IDisposable, IEnumerator
        {
            public Enumerator(RingCollection<T> collection)
            {
                this.collection = collection;
                index = -1;
            }

            public void Dispose()
            {
                // Marks the enumerator finished, so MoveNext then returns false.
                index = -2;
            }

            public void Reset()
            {
                index = -1;
            }

            public T Current
            {
                get
                {
                    if (index < 0)
                    {
                        throw new InvalidOperationException();
                    }
                    // Reads live through the indexer, so each item is resolved against the
                    // collection's current head.
                    return this.collection[index];
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    if (index < 0)
                    {
                        throw new InvalidOperationException();
                    }
                    return this.collection[index];
                }
            }

            /// <summary>
            /// The end check compares with size on each call; once the end is reached, index stays
            /// -2 and later calls keep returning false until Reset.
            /// </summary>
            public bool MoveNext()
            {
                if (index == -2)
                {
                    return false;
                }
                index++;
                if (index == this.collection.size)
                {
                    index = -2;
                    return false;
                }
                return true;
            }

            private RingCollection<T> collection;
            private int index;
        }
    }
}
