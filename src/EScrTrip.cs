/*
 * List cell with no members of its own; all behaviour comes from EScrCell.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using TorbeLor;
public class EScrTrip : EScrCell
{
}
