/*
 * Typed list of MessageQueue objects built on CollectionBase, with its own enumerator that foreach
 * uses when the variable is typed as MessageQueues. The enumerator reads through the indexer, so
 * it sees the list as it stands at each MoveNext, and it holds the current element until the next
 * move.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Messaging;

namespace AlleNor.XMove.ActivityService
{
    [Serializable]
    public class MessageQueues : CollectionBase
    {
        public MessageQueues() { }
        public MessageQueue this[int index]
        {
            get { return ((MessageQueue)(List[index])); }
            set { List[index] = value; }
        }
        public int Add(MessageQueue value)
        {
            return (List.Add(value));
        }
        public bool Contains(MessageQueue value)
        {
            return (List.Contains(value));
        }
        public int IndexOf(MessageQueue value)
        {
            return (List.IndexOf(value));
        }
        public void Remove(MessageQueue value)
        {
            List.Remove(value);
        }
        public MessageQueuesEnumerator GetEnumerator()
        {
            return new MessageQueuesEnumerator(this);
        }
        public void Insert(int index, MessageQueue value)
        {
            List.Insert(index, value);
        }
        public class MessageQueuesEnumerator : IEnumerator
        {
            private int _index;
            private MessageQueue _currentElement;
            private MessageQueues _collection;
            internal MessageQueuesEnumerator(MessageQueues collection)
            {
                _index = -1;
                _collection = collection;
            }
            public MessageQueue Current
            {
                get
                {
                    // Current throws both before the first MoveNext and after the end, because
                    // MoveNext sets the index to Count once it runs past the last element.
                    if (_index == -1 || _index >= _collection.Count)
                        throw new System.IndexOutOfRangeException("Enumerator not started.");
                    return _currentElement;
                }
            }
            object IEnumerator.Current
            {
                get
                {
                    if (_index == -1 || _index >= _collection.Count)
                        throw new System.IndexOutOfRangeException("Enumerator not started.");
                    return _currentElement;
                }
            }
            public void Reset()
            {
                _index = -1;
                _currentElement = null;
            }
            public bool MoveNext()
            {
                // With two queues, MoveNext moves to index 0 and then 1 and returns true each
                // time, then sets the index to 2 and returns false; an empty list returns false at
                // once.
                if (_index < _collection.Count - 1)
                {
                    ++_index;
                    // The element is cached, so replacing it through the indexer afterwards does
                    // not change Current until the next move.
                    _currentElement = _collection[_index];
                    return true;
                }
                else
                    _index = _collection.Count;
                return false;
            }
        }
    }
}
