using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// Lets BinaryFormatter build only the types that the program saves: the field settings and the
/// results of runs. A file that names any other type is refused.
/// </summary>
public class SaveFileBinder : SerializationBinder
{
    private static readonly Type[] savedTypes = { typeof(FieldSettings), typeof(Result), typeof(Result.KnightValues), typeof(List<Result.KnightValues>), typeof(ValueTuple<int, int>) };

    public override Type BindToType(string assemblyName, string typeName)
    {
        Type type = Type.GetType(typeName + ", " + assemblyName);
        if (Array.IndexOf(savedTypes, type) < 0)
        {
            throw new SerializationException("Not a saved type: " + typeName);
        }
        return type;
    }
}
