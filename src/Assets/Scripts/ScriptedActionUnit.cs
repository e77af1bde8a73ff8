// Which unit a scripted tutorial action acts on or targets.
public enum ScriptedActionUnit { None, PlayerWarlord, PlayerMinion, PlayerCardInHand, AiWarlord, EnemyMinion, EnemyCardInHand }
