// Stand-in for Unity UI Extensions' ReorderableList: a list whose items are its transform's children;
// a drag and drop is raised by Drop / DropToList and moves the child, raising the list's events.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions.ReorderableList
{
    [Serializable]
    public struct ReorderableListEventStruct
    {
        public GameObject DroppedObject;
        public int FromIndex;
        public ReorderableList FromList;
        public bool IsAClone;
        public GameObject SourceObject;
        public int ToIndex;
        public ReorderableList ToList;
    }

    public class ReorderableList : MonoBehaviour
    {
        [Serializable]
        public class ReorderableListHandler : UnityEvent<ReorderableListEventStruct> { }

        public bool CloneDraggedObject;
        public ReorderableListHandler OnElementDropped = new ReorderableListHandler();
        public ReorderableListHandler OnElementAdded = new ReorderableListHandler();
        public ReorderableListHandler OnElementRemoved = new ReorderableListHandler();

        // Drags this list's child at fromIndex and drops it into toList so that it ends at toIndex there.
        // Raises Removed on this list (unless a clone is dragged), Dropped on this list, Added on toList: a move
        // within one list reads as a removal and an insertion at toIndex.
        public void Drop(int fromIndex, ReorderableList toList, int toIndex)
        {
            if (fromIndex < 0 || fromIndex >= transform.childCount)
            {
                Debug.LogWarning(name + " has no item " + fromIndex + " (it has " + transform.childCount + ")");
                return;
            }
            if (toList == null)
            {
                Debug.LogWarning("No list to drop into");
                return;
            }
            Transform item = transform.GetChild(fromIndex);
            int places = toList.transform.childCount + (toList == this && !CloneDraggedObject ? 0 : 1);
            if (toIndex < 0 || toIndex >= places)
            {
                Debug.LogWarning(toList.name + " has no place " + toIndex + " (0 to " + (places - 1) + ")");
                return;
            }
            Transform dragged = CloneDraggedObject ? Instantiate(item.gameObject).transform : item;
            var args = new ReorderableListEventStruct
            {
                DroppedObject = dragged.gameObject, SourceObject = item.gameObject, IsAClone = CloneDraggedObject,
                FromList = this, FromIndex = fromIndex, ToList = toList, ToIndex = toIndex
            };
            if (!CloneDraggedObject) OnElementRemoved.Invoke(args);
            OnElementDropped.Invoke(args);
            dragged.SetParent(toList.transform, false);
            dragged.SetSiblingIndex(toIndex);
            toList.OnElementAdded.Invoke(args);
        }

        // For the player's send command: "fromIndex toListName toIndex" (the list's object name may contain spaces).
        public void DropToList(string spec)
        {
            string[] parts = (spec ?? "").Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string listName = string.Join(" ", parts.Skip(1).Take(parts.Length - 2));
            if (parts.Length < 3 || !int.TryParse(parts[0], out int fromIndex) || !int.TryParse(parts[parts.Length - 1], out int toIndex))
            {
                Debug.LogWarning("DropToList wants \"fromIndex toListName toIndex\", got \"" + spec + "\"");
                return;
            }
            ReorderableList toList = FindObjectsOfType<ReorderableList>().FirstOrDefault(l => l.name == listName);
            if (toList == null) Debug.LogWarning("No active ReorderableList named \"" + listName + "\"");
            else Drop(fromIndex, toList, toIndex);
        }
    }
}
