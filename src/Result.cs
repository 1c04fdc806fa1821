/*
 * Records each knight's end position, survival and horse state after a run, in field.knights
 * order, and writes them with BinaryFormatter to the path SimulationSettings builds for the field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// The end state of one run: where each knight ended and how he fared.
/// </summary>
[Serializable]
public class Result
{
    [Serializable]
    public class KnightValues
    {
        /// <summary>
        /// Reading this tuple back needs ValueTuple&lt;int, int&gt;, which SaveFileBinder lists
        /// among the allowed types.
        /// </summary>
        public (int x, int y) endPosition;
        public bool alive;
        public bool horse;
        public int horseInjuries;
    }

    public List<KnightValues> knightData = new List<KnightValues>();

    public static void Save(Field field)
    {
        Result result = new Result();
        foreach (Knight knight in field.knights)
        {
            result.knightData.Add(new KnightValues { endPosition = knight.position, alive = knight.alive, horse = knight.horse, horseInjuries = knight.horseInjuries });
        }

        FileStream file = File.Create(SimulationSettings.Instance.CreateSavePath(field));
        new BinaryFormatter().Serialize(file, result);
        file.Close();
    }
}
