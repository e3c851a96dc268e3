/*
 * Serializable data holders: ExportedTalent pairs a talent id with a content string, and
 * DataTalentContainer wraps a list of DataTalent entries, each with a title, description and
 * classifier.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ExportedTalent
{
    public string id;
    public string content;

    public ExportedTalent(string id, string content)
    {
        this.id = id;
        this.content = content;
    }

    /// <summary>
    /// The empty constructor lets callers create an instance and fill in id and content afterwards.
    /// </summary>
    public ExportedTalent()
    {
    }
}   

[System.Serializable]
public class DataTalentContainer {
    public List<DataTalent> talents = new List<DataTalent>();
}

[System.Serializable]
public class DataTalent {
    public string title;
    public string description;
    public string classifier;
}
