/*
 * Shows one friend row: Initialize stores the id, name and callbacks and moves the row to the top,
 * SetFriendStatus recolours it and moves it to a given position, and the click methods pass the
 * row itself to the stored callbacks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FriendUIElement : MonoBehaviour {
  [SerializeField]
  Button actionButton;
  [SerializeField]
  TextMeshProUGUI userLabel;
  [SerializeField]
  TextMeshProUGUI statusLabel;
  [SerializeField]
  Image onlineImage;
  [SerializeField]
  TextMeshProUGUI referralPacksLabel;

  string _playFabId;
  System.Action<FriendUIElement> onClick;
  System.Action<FriendUIElement> onClickDelete;

  public string playFabId { get { return _playFabId; } }

  public void Initialize( string playFabId, string userName, System.Action<FriendUIElement> onClickCallback, System.Action<FriendUIElement> onDeleteCallback = null ) {
    _playFabId = playFabId;
    userLabel.text = userName;
    onClick = onClickCallback;
    onClickDelete = onDeleteCallback;

    // New rows go first among their siblings, so each later Initialize pushes earlier rows down
    // until SetFriendStatus reorders them.
    gameObject.transform.SetAsFirstSibling();
  }

  public void OnClick( ) {
    onClick( this );
  }

  public void OnClickDelete( ) {
    if( onClickDelete != null )
      onClickDelete( this );
  }

  public void SetFriendStatus( int index, bool online, bool available, bool inBattle ) {
    Debug.LogWarning( "SetFriendStatus with index " + index );
    onlineImage.color = online ? Color.green : Color.red;
    statusLabel.text = online ? ( inBattle ? "Playing" : "Online" ) : "Offline";
    statusLabel.color = inBattle ? Color.yellow : Color.white;
    // The button is enabled only for a friend who is online, available and not in battle; the
    // status reads Playing only when online.
    actionButton.interactable = online && available && !inBattle;
    gameObject.transform.SetSiblingIndex( index );
  }

  public void SetReferralBoosterPacks( int boosterPacks ) {
    referralPacksLabel.text = "+" + boosterPacks;

  }

  // Start is called before the first frame update
  void Start( ) {

  }

  // Update is called once per frame
  void Update( ) {

  }
}
