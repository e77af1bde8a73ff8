// Tutorial and scripted-AI enums of the game: scripted actions, tip positions, pointer sides.

public enum ScriptedActionType { ClickCard, TapCard, PlayCard, Attack, ActiveAbility, EndTurn, DrawCard, AiChat, PlayerChat, SmallTip, SmirkillTip, ShowManaAura }

public enum PositionReference { Center, PlayerWarlord, EnemyWarlord, PlayerMinion, EnemyMinion, PlayerCardInHand, EnemyCardInHand, PlayerMana, EnemyMana, EndTurn, ChatButton, Cemetery, ActiveAbility }

public enum PositionRelation { Exact, LeftOf, RightOf }

public enum PointerRelativePos { right, left }
