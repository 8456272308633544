/*
 * Asset that maps short objective names to their texts. Get by name scans in order and returns the
 * first match, so with duplicate names later entries are never reached; a missing name logs an
 * error and returns "Error: " followed by the name. Get by index logs and returns an empty string
 * when the index is below zero or past the end.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "New Objectives", menuName = "Managers/Objectives")]
public class ObjectivesSO : ScriptableObject
{
    [SerializeField]
    Objective[] objectives = new Objective[0];

    public string Get(string shortName)
    {
        for (int i = 0; i < objectives.Length; i++)
        {
            if(objectives[i].ShortName == shortName)
            {
                return objectives[i].Text;
            }
        }
        Debug.LogError("Ошибка! Нет такого краткого имени для задания!Возвращено название цели!");
        return "Error: " + shortName;
    }

    public string Get(int index)
    {
        if(index >= objectives.Length || index < 0)
        {
            Debug.LogError("Ошибка! Индекс за пределами массива!Возвращена пустая строка!");
            return string.Empty;
        }
        return objectives[index].Text;
    }




    [Serializable]
    class Objective
    {
        [SerializeField]
        string shortName;

        [Space]
        [TextArea]
        [SerializeField]
        string ruObjective;

        [TextArea]
        [SerializeField]
        string engObjective;


        public string ShortName
        {
            get { return shortName; }
        }

        /// <summary>
        /// Returns only the Russian text.
        /// </summary>
        public string Text
        {
            get { return ruObjective; }
        }
    }
}
