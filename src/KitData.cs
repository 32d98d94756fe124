/*
 * Serializable record of one kit's fields, including its background colour as a string, tempo
 * values, pricing and ordering.
 */
using UnityEngine;

[System.Serializable]
public class KitData
{
    public int id;
    public string name;
    public string authorName;
    public string musicTitle;
    public string colorBackground;
    public int maxScore;
    public int difficult;
    public int price;
    public bool isDeleted;
    public bool isPremium;
    public float bpm;
    public float bpmMetronome;
    public int coins;
    public int order;
    public float speed;
}
