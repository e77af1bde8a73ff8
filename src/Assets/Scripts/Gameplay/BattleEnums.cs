// Battle enums of the game: AI actions, targeting reasons, connection and result states, cemetery actions, camera shake, layers.

public enum PlayerActions { endTurn, playCard, attack, activeAbility }

public enum TargetingReason { CardFromHand, Attack, ActiveAbility }

public enum BattleConnectionStatus { undefined, playingOffline, searchingRandomOponent, waitingRandomOpponent, searchingFriend, creatingIndividualRoom, waitingForFriend, connected, tryingToReconnect, waitingOpponentReconnection, leavingBattle }

public enum BattleResult { BattleVictory, Forfeit, Disconnect, WinButton, DrawButton }

public enum BattleWinner { Player, Enemy, Draw }

public enum CemeteryActionType { playCard, attack, cardAbility }

public enum ShakeOptions { discreet = 1, small = 2, big = 3, huge = 4 }

public enum Layers { minions = 8, mulligan = 9 }
