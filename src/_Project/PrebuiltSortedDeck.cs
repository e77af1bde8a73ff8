/*
 * A PrebuiltDeck subtype that adds no fields, so it differs only by type.
 */
using UnityEngine;

public class PrebuiltSortedDeck : PrebuiltDeck {

}
