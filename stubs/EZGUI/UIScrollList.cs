// Stand-in for the EZ GUI library (Unity UI plugin): the scroll list, which keeps its items in order under its own transform.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
    private List<IUIListObject> items = new List<IUIListObject>();

    public int Count
    {
        get { return items.Count; }
    }

    public void AddItem(IUIListObject item)
    {
        InsertItem(item, items.Count);
    }

    public void InsertItem(IUIListObject item, int position)
    {
        if (item == null)
        {
            return;
        }
        items.Remove(item);
        if (position < 0)
        {
            position = 0;
        }
        if (position > items.Count)
        {
            position = items.Count;
        }
        items.Insert(position, item);
        item.transform.parent = transform;
    }

    public IUIListObject GetItem(int index)
    {
        if (index < 0 || index >= items.Count)
        {
            return null;
        }
        return items[index];
    }

    public void RemoveItem(int index, bool destroy)
    {
        if (index < 0 || index >= items.Count)
        {
            return;
        }
        IUIListObject item = items[index];
        items.RemoveAt(index);
        if (destroy)
        {
            Destroy(item.gameObject);
        }
    }

    public void ClearList(bool destroy)
    {
        while (items.Count > 0)
        {
            RemoveItem(items.Count - 1, destroy);
        }
    }
}
