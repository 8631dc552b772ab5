using System;
using System.Collections.Generic;

namespace Algorithms {
    /// <summary>
    /// Represents a interface to Priority Queue, push, pop, and other enqueue methods.
    /// </summary>
    /// <typeparam name="T">Type of object to enqueue</typeparam>
    [AuthorAttribute("Doe, Jane")]
    public interface IPriorityQueue<T> {

        /// <summary>
        /// Push a object to priority queue.
        /// </summary>
        /// <param name="item">The object to enqueue</param>
        /// <returns>Return the index of item</returns>
        int Push(T item);

        /// <summary>
        /// Pop the next item from queue.
        /// </summary>
        /// <returns>Return the head of this queue.</returns>
        T Pop();

        /// <summary>
        /// Return the head of priority queue, but dont remove it.
        /// </summary>
        /// <returns>The head of priority queue</returns>
        T Peek();

        /// <summary>
        /// Call this method to change the object position at queue.
        /// </summary>
        /// <param name="i">Node do update position</param>
        void Update(int i);

    }
}
