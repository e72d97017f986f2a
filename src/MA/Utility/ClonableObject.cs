using System;
using System.Collections;
using System.Reflection;

namespace MA.Utility
{
    /// <summary>
    /// Copies all public fields into a new instance, cloning values and collection items that are cloneable.
    /// </summary>
    [Serializable]
    public abstract class ClonableObject : ICloneable
    {
        protected ClonableObject() { }

        public object Clone()
        {
            // The type needs a public parameterless constructor. Fields are matched by position,
            // so both arrays list the same type's fields in the same order.
            object copy = Activator.CreateInstance(this.GetType());
            FieldInfo[] copyFields = copy.GetType().GetFields();
            int index = 0;

            foreach (FieldInfo field in this.GetType().GetFields())
            {
                Type cloneableType = field.FieldType.GetInterface("ICloneable", true);
                if (cloneableType != null)
                {
                    // A cloneable field whose value is null stays null.
                    ICloneable cloneable = (ICloneable)field.GetValue(this);
                    copyFields[index].SetValue(copy, cloneable == null ? null : cloneable.Clone());
                }
                else
                {
                    copyFields[index].SetValue(copy, field.GetValue(this));
                }

                Type enumerableType = field.FieldType.GetInterface("IEnumerable", true);
                if (enumerableType != null)
                {
                    IEnumerable items = (IEnumerable)field.GetValue(this);
                    Type listType = copyFields[index].FieldType.GetInterface("IList", true);
                    Type dictionaryType = copyFields[index].FieldType.GetInterface("IDictionary", true);
                    int itemIndex = 0;

                    // A collection that is not cloneable itself was shared above; the copy gets a
                    // collection of its own, built from the source's items.
                    if (items != null && (listType != null || dictionaryType != null) && cloneableType == null)
                        copyFields[index].SetValue(copy, Activator.CreateInstance(field.FieldType, items));

                    if (listType != null && items != null)
                    {
                        // The copy list already holds the values set above. Cloneable items are
                        // replaced in place by index, and items that cannot be cloned stay shared
                        // with the source.
                        IList copyList = (IList)copyFields[index].GetValue(copy);
                        foreach (object item in items)
                        {
                            cloneableType = item == null ? null : item.GetType().GetInterface("ICloneable", true);
                            if (cloneableType != null)
                            {
                                ICloneable cloneableItem = (ICloneable)item;
                                copyList[itemIndex] = cloneableItem.Clone();
                            }
                            itemIndex++;
                        }
                    }
                    else if (dictionaryType != null && items != null)
                    {
                        IDictionary copyDictionary = (IDictionary)copyFields[index].GetValue(copy);
                        itemIndex = 0;
                        foreach (DictionaryEntry entry in (IDictionary)items)
                        {
                            cloneableType = entry.Value == null ? null : entry.Value.GetType().GetInterface("ICloneable", true);
                            if (cloneableType != null)
                            {
                                ICloneable cloneableValue = (ICloneable)entry.Value;
                                // Only dictionary values are cloned, and keys stay shared. The copy
                                // is a different object from the source, so writing to it while
                                // iterating is safe.
                                copyDictionary[entry.Key] = cloneableValue.Clone();
                            }
                            itemIndex++;
                        }
                    }
                }
                index++;
            }

            return copy;
        }
    }
}
