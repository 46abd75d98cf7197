/*
 * Exercises three pathfinding collections from the Nodes namespace: Heap<Node> ordered by node
 * costs, CustomHeap<string> ordered by costs kept in a side dictionary, and DynamicArray removal
 * by index. The heaps start with a capacity of 2 and then take more items than that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nodes;
using UnityEngine;
using Xunit;

public class FlightHeapTests : IDisposable
{
    public FlightHeapTests() { EngineLoop.Reset(); }

    public void Dispose() { EngineLoop.Reset(); }

    private static Node NodeWithCost(int g, int h) => new Node { gCost = g, hCost = h };

    [Fact]
    public void HeapReturnsNodesInCostOrderAfterAddsUpdatesAndRemoves()
    {
        Heap<Node> heap = new Heap<Node>(2);
        Node a = NodeWithCost(50, 0), b = NodeWithCost(30, 5), c = NodeWithCost(30, 1), d = NodeWithCost(70, 0), e = NodeWithCost(90, 0);
        foreach (Node n in new[] { a, b, c, d, e })
            heap.Add(n);

        // e's F cost drops from 90 to 10, so after UpdateItem it must come out first.
        e.gCost = 10;            // a cheaper route to e was found
        heap.UpdateItem(e);

        Assert.Same(e, heap.RemoveFirst());
        Assert.False(heap.Contains(e));
        // The F costs are c 31 and b 35, so c comes out second.
        Assert.Same(c, heap.RemoveFirst());   // equal F cost: lower hCost first
        heap.Add(NodeWithCost(40, 0));
        List<int> rest = new List<int>();
        while (heap.Count > 0)
            rest.Add(heap.RemoveFirst().FCost);
        // What is left is b at 30 + 5 = 35, the added node at 40, a at 50 and d at 70.
        Assert.Equal(new[] { 35, 40, 50, 70 }, rest);
    }

    [Fact]
    public void CustomHeapOrdersByNodeDataCosts()
    {
        Dictionary<string, NodeData<string>> data = new Dictionary<string, NodeData<string>>();
        CustomHeap<string> heap = new CustomHeap<string>(2, data);
        int[] costs = { 8, 3, 9, 1, 5, 7 };
        for (int i = 0; i < costs.Length; i++)
        {
            data["n" + i] = new NodeData<string> { gCost = costs[i] };
            heap.Add("n" + i);
        }

        // n2 drops from 9 to 2 while it is inside the heap. With no hCost set, the expected fCosts
        // are the gCosts in ascending order.
        data["n2"].gCost = 2;
        heap.UpdateItem("n2");

        List<int> order = new List<int>();
        while (heap.Count > 0)
            order.Add(data[heap.RemoveFirst()].fCost);
        Assert.Equal(new[] { 1, 2, 3, 5, 7, 8 }, order);
    }

    [Fact]
    public void DynamicArrayRemovingAMiddleIndexKeepsEveryOtherItem()
    {
        DynamicArray<string> items = new DynamicArray<string>(8);
        items.AddRange(new[] { "a", "b", "c", "d" });

        // Removes by index, which takes out "b".
        items.Remove(1);

        Assert.Equal(3, items.Length);
        // The items are sorted before comparing, so only which items remain is checked, not their
        // order.
        Assert.Equal(new[] { "a", "c", "d" }, items.ToArray().OrderBy(item => item));
    }
}
