/*
 * Binary heap kept in two parallel lists, itemList for values and orderList for their priorities,
 * with the smallest priority at index 0, or the largest when IsDescending is set. Enqueue sifts
 * the new entry up, and Dequeue moves the last entry into the root and sifts it down, so both take
 * logarithmic time.
 */
using System;
using System.Collections.Generic;
namespace Navigation
{
    /// <summary>
    /// Priority queue implemented through a binary heap.
    /// </summary>
    public sealed class PriorityQueueCustom<P, T> where T : IComparable
    {
        public readonly bool IsDescending;
        public int Count { get { return orderList.Count; } }
        private readonly List<P> itemList = new List<P>();
        private readonly List<T> orderList = new List<T>();
        public PriorityQueueCustom(bool isDescending = false)
        {
            IsDescending = isDescending;
        }
        public void Enqueue(P item, T order)
        {
            itemList.Add(item);
            orderList.Add(order);
            // Parents with a greater order move down one level until the new entry's slot is
            // found; a tie stops the climb, so an equal parent stays above.
            int itemIndex = Count - 1;
            while (itemIndex > 0)
            {
                int parent = (itemIndex - 1) / 2; // constant divide & floor. 
                if ((IsDescending ? -1 : 1) * orderList[parent].CompareTo(order) <= 0) break;
                // Since we always break on parentP <= p, we don't need a test here.
                orderList[itemIndex] = orderList[parent];
                itemList[itemIndex] = itemList[parent];
                itemIndex = parent;
            }
            if (Count > 0)
            {
                itemList[itemIndex] = item;
                orderList[itemIndex] = order;
            }
        }
        public P Dequeue()
        {
            P item = Peek();
            // Peek throws first on an empty queue, so the list accesses below always find an
            // element.
            int lastIndex = Count;
            T orderBuff = orderList[lastIndex - 1];
            P itemBuff = itemList[lastIndex - 1];

            orderList.RemoveAt(lastIndex - 1);
            itemList.RemoveAt(lastIndex - 1);

            // Example, ascending with orders [1,3,2]: 1 is returned, 2 is taken from the end, and
            // child 3 is not smaller than 2, so 2 goes to the root, giving [2,3].
            var parent = 0;
            int child1, child2, bestChild;
            while (parent * 2 + 1 < Count)
            {
                child1 = parent * 2 + 1;
                child2 = parent * 2 + 2;
                // A missing right child or a tie picks the left child.
                bestChild =
                    (child2 >= Count || (IsDescending ? -1 : 1) * orderList[child2].CompareTo(orderList[child1]) >= 0)
                    ? child1
                    : child2;
                if ((IsDescending ? -1 : 1) * orderList[bestChild].CompareTo(orderBuff) >= 0)
                    break;
                orderList[parent] = orderList[bestChild];
                itemList[parent] = itemList[bestChild];
                parent = bestChild;
            }
            // Removing the only entry leaves the lists empty, so nothing is written back.
            if (Count > 0)
            {
                orderList[parent] = orderBuff;
                itemList[parent] = itemBuff;
            }

            return item;
        }
        public P Peek()
        {
            if (Count == 0) throw new InvalidOperationException("Queue is empty.");
            return itemList[0];
        }
        public void Clear()
        {
            orderList.Clear();
            itemList.Clear();
        }
    }
}
