/*
 * Reflection helpers. GetConstantValues collects the values of const fields of type T, and
 * GetFieldValue and GetPropValue read one named member using the given binding flags. DeepClone
 * copies every instance field from one object to another by walking the source's runtime type up
 * through each base type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class ReflectionTool
{
    public static List<T> GetConstantValues<T>(Type _type)
    {
        var fieldInfos = _type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);

        // IsLiteral together with not IsInitOnly keeps only const fields, so static readonly
        // fields are left out. FieldType must equal T exactly, so an int constant is not returned
        // for T of long.
        return fieldInfos.Where(fieldInfo => fieldInfo.IsLiteral && !fieldInfo.IsInitOnly && fieldInfo.FieldType == typeof(T)).Select(fi => (T)fi.GetRawConstantValue()).ToList();
    }

    public static List<T> GetConstantValues<T>(Type _type, BindingFlags _flags)
    {
        // Only the given flags are used here; without FlattenHierarchy, public constants declared
        // in base types are not included.
        var fieldInfos = _type.GetFields(_flags);

        return fieldInfos.Where(fieldInfo => fieldInfo.IsLiteral && !fieldInfo.IsInitOnly && fieldInfo.FieldType == typeof(T)).Select(fi => (T)fi.GetRawConstantValue()).ToList();
    }

    /// <summary>
    /// (BindingFlags.BindingFlags.Instance | BindingFlags.NonPublic) 確認範圍內的所有私有變數
    /// (BindingFlags.Instance | BindingFlags.Public) 確認範圍內的所有公開變數
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="_source"></param>
    /// <param name="_flags"></param>
    /// <param name="_propName"></param>
    /// <returns></returns>
    public static T GetFieldValue<T>(object _source, BindingFlags _flags, string _propName)
    {
        // If no field matches the name and flags, GetField gives null and this call throws instead
        // of returning a default; GetPropValue behaves the same way.
        return (T)_source.GetType().GetField(_propName, _flags).GetValue(_source);
    }

    /// <summary>
    /// (BindingFlags.BindingFlags.Instance | BindingFlags.NonPublic) 確認範圍內的所有私有變數
    /// (BindingFlags.Instance | BindingFlags.Public) 確認範圍內的所有公開變數
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="_source"></param>
    /// <param name="_flags"></param>
    /// <param name="_propName"></param>
    /// <returns></returns>
    public static T GetPropValue<T>(object _source, BindingFlags _flags, string _propName)
    {
        return (T)_source.GetType().GetProperty(_propName, _flags).GetValue(_source, null);
    }

    /// <summary>
    /// 將_source的值複製到_destination中
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="_source"></param>
    /// <param name="_destination"></param>
    public static void DeepClone<T>(T _source, T _destination)
    {
        System.Type currentType = _source.GetType();
        while (currentType != null)
        {
            UpdateForType<T>(currentType, _source, _destination);
            // Fields are read per declared type because GetFields on a derived type does not
            // return the private fields of its bases; the loop stops after System.Object.
            currentType = currentType.BaseType;
        }
    }

    private static void UpdateForType<T>(System.Type _type, T _source, T _destination)
    {
        var fieldInfos = _type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (var fieldInfo in fieldInfos)
        {
            fieldInfo.SetValue(_destination, fieldInfo.GetValue(_source));
        }
    }
}
