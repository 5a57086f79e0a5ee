using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The layout of an expanded slot: the cards in rows of a fixed length, centred, each row below the
/// one before.
/// </summary>
public class UIInventoryExpandLayout : CardContainerLayout
{
    [SerializeField] private int m_columns = 5;
    [SerializeField] private Vector2 m_cellSize = new Vector2(0.7f, 1f);

    public override Vector3 GetCardPosition(Card a_card, List<Card> a_cards, int a_index)
    {
        int columns = Mathf.Max(1, m_columns);
        int row = a_index / columns;
        int rowStart = row * columns;
        int inRow = Mathf.Min(columns, a_cards.Count - rowStart);
        float column = a_index - rowStart - (inRow - 1) * 0.5f;
        return new Vector3(column * m_cellSize.x, 0f, -row * m_cellSize.y);
    }
}
