using System;
using UnityEngine;

[Serializable]
public class Scores {
    public int current;         // Текущий уровень
    public int maxQuestion;     // Максимальное количество вопросов
    /// <summary>
    /// Floats, so the percentage division below is not integer division.
    /// </summary>
    public float scoreRight;    // Верные ответы
    public float scoreWrong;    // Неверные

    /// Увеличить счётчик верных ответов
    public virtual void IncreaseRight()
    {
        scoreRight++;
    }
    
    /// Увеличить счётчик неверных ответов
    public virtual void IncreaseWrong()
    {
        scoreWrong++;
    }

    /// Сброс
    public virtual void ResetScores()
    {
        // Also clears the level and question count, not only the answer tallies.
        current = 0;
        maxQuestion = 0;
        scoreRight = 0;
        scoreWrong = 0;
    }

    /// Подсчитывает процент результата
    public virtual float GetScorePercent()
    {
        float scorePercent = 0;

        // Если был дан хотя бы один ответ (верный/неверный)
        if (scoreRight + scoreWrong > 0) {
            // One right of three gives 100 / 3 * 1 = 33.33, rounded up to 34; with no wrong
            // answers, float error can land just above 100.
            scorePercent = Mathf.Ceil(100 / (scoreRight + scoreWrong) * scoreRight);
        }
        else {
            scorePercent = 0;
        }

        // Clamp, because rounding up can push an all-right result to 101.
        if (scorePercent > 100) {
            scorePercent = 100;
        }

        return scorePercent;
    }
}
