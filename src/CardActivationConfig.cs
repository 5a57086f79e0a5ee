using System;

/// <summary>
/// How a card is activated by an encounter's activate task. A card kind that takes settings has
/// its own config class (ActivationConfigType), and the task passes the config of that class.
/// </summary>
[Serializable]
public class CardActivationConfig
{
}
