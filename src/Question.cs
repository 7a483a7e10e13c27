using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// One clue of a crossword. hint and openText hold one character per answer letter, '_' where
/// the letter is hidden; answerChars is the shuffled letter pool with '*' for spent letters.
/// cells and bonusCoin are the board objects built at each load and are not saved.
/// </summary>
[Serializable]
public class Question
{
    public int question_id;
    public string question_text;
    public string answer_true;
    public string answer_straight;
    public string hint;
    public int x_start;
    public int y_start;
    public string type;
    public string is_preload;
    public string reason;

    public bool hasBonus;
    public bool bonusClaimed;
    public bool isSolved;
    public string openText;
    public string answerChars;
    public List<int> intersectQuestion;

    [JsonIgnore]
    public List<GameObject> cells;

    [JsonIgnore]
    public GameObject bonusCoin;
}
