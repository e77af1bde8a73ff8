/*
 * A notification record with a kind from EType plus an untyped payload and an int, both optional
 * (null and 0 by default) and set only by the constructor.
 */
using UnityEngine;
public class IngameNotification {
	public enum EType {
		QuestComplete,
		NewSkill,
		TournamentReward,
		TextMessage,
		PleaseRegisterMessage,
		NewsPiece,
		BalanceChanges,
		RankUp,
		TimedOffer,
		Prize
	}

	public EType notificationType{ get; private set; }
	public object 	data{ get; private set; }
	public int		userData { get; private set; }
	public IngameNotification (EType type, object notificationData = null, int notificationUserData = 0) {
		notificationType = type;
		data = notificationData;
		userData = notificationUserData;
	}

}
