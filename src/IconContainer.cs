/*
 * Keeps a static stack of active containers so that the most recently enabled one is the current
 * target. Awake and OnEnable push this container, and OnDisable removes it. The icon and drag
 * hooks do nothing here and are meant for subclasses to override.
 */
using UnityEngine;
using System.Collections.Generic;

public class IconContainer : MonoBehaviour
{
	public static List<IconContainer> instanceStack = new List<IconContainer>();
	
	
	public static IconContainer currentContainerInstance
	{
		get
		{
			if (instanceStack.Count > 0)
				return instanceStack[instanceStack.Count - 1];
			else
				return null;
		}
	}

	public void TryAdd()
	{
		// Awake and OnEnable both run on first activation, so this check stops a double push,
		// though the container may still sit lower in the stack.
		if (this != currentContainerInstance)
		{
			instanceStack.Add(this);
		}
	}

	public void TryRemove()
	{
		// Only the newest entry is removed, so any earlier duplicate stays.
		int lastContainerIndex = instanceStack.LastIndexOf(this);
		if (lastContainerIndex > -1)
		{
			instanceStack.RemoveAt(lastContainerIndex);
		}
	}

	#region MONOBEHAVIOR SCRIPT FIELD
	public virtual void Awake()
	{
		TryAdd();
	}
	public virtual void OnEnable()
	{
		TryAdd();
	}
	public virtual void OnDisable()
	{
		TryRemove();
	}
	#endregion

	#region ICON SCRIPT FIELD
	public virtual void ButtonClicked(InventoryButtonType inType)
	{
	}

	public virtual void IconClicked(ItemIcon inIcon)
	{
	}

	public virtual void IconPressed(ItemIcon inIcon, bool inState)
	{
	}

	public virtual void IconDragStart(ItemIcon inIcon)
	{
	}

	public virtual void IconDragOver(ItemIcon itemUnderDrag, GameObject draggedObject)
	{
	}

	public virtual void IconDragOut(ItemIcon itemUnderDrag, GameObject draggedObject)
	{
	}

	public virtual void IconDragEnd(ItemIcon inIcon)
	{
	}

	public virtual void IconDrop(ItemIcon inIcon)
	{
	}
	#endregion
	
}
