/*
 * Keyed pool for recycling UI nodes. Remove queues a node under its key, unlinks it from its
 * parent and deactivates it. GetOrCreate returns the oldest queued node for the key, links it
 * under the given parent and reactivates it, or calls the creator when none is queued. A node
 * passed as observer gets its destruction tied to Dispose, which removes every queued node.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class UIElementsPool<T> : INodeObservable, IDisposable where T : UINode {
    private readonly Dictionary<string, Queue<T>> m_Cache = new Dictionary<string, Queue<T>>();

    public UIElementsPool(UINode _Observer = null) {
        if (_Observer.IsNotNULL()) {
            _Observer.Observe(this);
        }
    }

    public void Remove(string _Key, T _Node) {
        if (_Node.IsNULL()) {
            return;
        }

        Queue<T> queue;
        if (!m_Cache.TryGetValue(_Key, out queue)) {
            m_Cache[_Key] = queue = new Queue<T>();
        }
        queue.Enqueue(_Node);

        if (_Node.Parent.IsNotNULL()) {
            _Node.Parent.UnlinkChild(_Node);
        }
        _Node.gameObject.SetActive(false);
    }

    public T GetOrCreate(string _Key, UINode _Parent, Func<T> _Creator) {
        Queue<T> queue;
        if (!m_Cache.TryGetValue(_Key, out queue) || !queue.Any()) {
            return _Creator != null ? _Creator() : null;
        }

        T result = queue.Dequeue();
        // A null entry taken from the queue gives null, and the creator is not called in that
        // case.
        if (result.IsNULL()) {
            return null;
        }

        if (_Parent.IsNotNULL()) {
            _Parent.LinkChild(result);
        }
        result.gameObject.SetActive(true);

        return result;
    }

    #region INodeObservable

    public void OnDestroyObserver() {
        Dispose();
    }

    #endregion

    #region IDisposable

    public void Dispose() {
        foreach (var pair in m_Cache) {
            foreach (var node in pair.Value) {
                node.Remove(0f);
            }
        }
    }

    #endregion
}
