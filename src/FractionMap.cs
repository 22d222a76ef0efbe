/*
 * Keeps one relation for every ordered pair of CharacterFraction members in a square matrix sized
 * by the enum. Unity does not serialize two-dimensional arrays, so Save flattens the matrix row by
 * row into serializedFractionRelations and Load copies it back. Instance loads the FractionMap
 * asset from Resources, or makes an empty one, and runs Load once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Internal;

public class FractionMap : ScriptableObject
{
    private static FractionMap instance;

    public CharacterRelation[,] fractionRelations;
    public List<CharacterRelation> serializedFractionRelations = new List<CharacterRelation>();

    public static FractionMap Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<FractionMap>("FractionMap");
            }

            if (instance == null)
            {
                instance = CreateInstance<FractionMap>();
            }

            // The matrix is allocated and loaded from the list on the first access only, so changes
            // made through Instance stay for Save to write.
            if (instance.fractionRelations == null)
            {
                int lenth = Enum.GetNames(typeof (CharacterFraction)).Length;
                instance.fractionRelations = new CharacterRelation[lenth, lenth];

            
                instance.Load();
            }
            return instance;
        }
    }

    /// <summary>
    /// Both GetRelation and SetRelation index as [b, a], so a to b and b to a are separate cells.
    /// </summary>
    public CharacterRelation GetRelation(CharacterFraction a, CharacterFraction b)
    {
        return fractionRelations[(int) b, (int) a];
    }

    public void SetRelation(CharacterFraction a, CharacterFraction b, CharacterRelation relation)
    {
        fractionRelations[(int) b, (int) a] = relation;
    }

    public void Save()
    {
        // Works on the static instance, not the object it is called on; entry i * size + j holds
        // [i, j], so with three fractions [1, 2] lands at 5.
        instance.serializedFractionRelations.Clear();
        for (int i = 0; i < instance.fractionRelations.GetLength(0); i++)
        {
            for (int j = 0; j < instance.fractionRelations.GetLength(1); j++)
            {
                instance.serializedFractionRelations.Add(instance.fractionRelations[i, j]);
            }
        }
    }

    public void Load()
    {
        // A list whose count differs from the matrix, such as 9 entries after the enum grows to 4
        // members, is replaced by an empty list and the matrix keeps default values.
        if (instance.serializedFractionRelations == null ||
            instance.serializedFractionRelations.Count == 0 ||
            instance.serializedFractionRelations.Count != instance.fractionRelations.Length)
        {
            instance.serializedFractionRelations = new List<CharacterRelation>(instance.fractionRelations.Length);
            return;
        }

        int counter = 0;
        for (int i = 0; i < instance.fractionRelations.GetLength(0); i++)
        {
            for (int j = 0; j < instance.fractionRelations.GetLength(1); j++)
            {
                instance.fractionRelations[i, j] = instance.serializedFractionRelations[counter];
                counter++;
            }
        }
    }
}
