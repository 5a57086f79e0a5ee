/*
 * Raises a trial card's score by its trial's difficulty and writes the result as the card's
 * modified score.
 */
using UnityEngine;

using NodeCanvas.Framework;
using ParadoxNotion.Design;

public class ScaleTrialCardScoreTask : ActionTaskCard
{
    [SerializeField, HideInInspector] public BBParameter< float > m_difficultyScale = new BBParameter< float >( 0.2f );

    protected override void OnExecute ()
    {
        var card = Card as TrialCard;

        if( card != null )
        {
            int startScore = card.OriginalScoreValue;
            int diffecultyValue = card.Trial.Difficulty + 1;

            // Example: original 10, difficulty 2 and scale 0.2 give floor(3 * 10 * 0.2) = 6, a
            // score of 16. Difficulty 0 still adds one step, giving 12.
            int addScore = Mathf.FloorToInt( diffecultyValue * startScore * m_difficultyScale.value );

            Card.CardData.ModifiedScoreValue = startScore + addScore;
        }

        EndAction();
    }
}
