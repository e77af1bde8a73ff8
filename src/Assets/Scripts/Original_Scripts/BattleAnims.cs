/*
 * A ScriptableObject asset holding references to battle effect objects, assigned in the editor for
 * other code to use.
 */
using UnityEngine;

public class BattleAnims: ScriptableObject {
	public GameObject tempObject;
	public GameObject abilityIconAura;
	public GameObject levelUpAnim;
	public GameObject playSpellNonTargetAnim;
	public GameObject playSpellTargetedAnim;
	public GameObject victoryPostBattleAnim;
	public GameObject healAnim;
	public GameObject minionDeathAnim;
	public GameObject warlordDeathAnim;
	public GameObject condemnAnim;
	public GameObject condemnActiveAnim;
	/// <summary>
	/// The ensnare effect is held as a ParticleSystem component, unlike the GameObject fields
	/// around it.
	/// </summary>
	public ParticleSystem ensnareAnim;
	public GameObject bloodLinkAnim;
	public GameObject backlashAnim;
	public GameObject attackSmallAnim;
	public GameObject attackBigAnim;
	public GameObject hasteAnim;
	public GameObject manaCostAura;
}
