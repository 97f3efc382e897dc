/*
 * Marker attribute for list fields, holding an optional header and flags for dragging, adding and
 * removing that inspector drawing code can read.
 */
using UnityEngine;

public class ReorderableAttribute : PropertyAttribute
{
  public string header;
  public bool draggable;
  public bool displayAddButton;
  public bool displayRemoveButton;

  public ReorderableAttribute(string header = null, bool draggable = true, bool addButton = true,
    bool removeButton = true)
  {
    this.header = header;
    this.draggable = draggable;
    this.displayAddButton = addButton;
    this.displayRemoveButton = removeButton;
  }
}
