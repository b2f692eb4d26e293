/*
 * Declares a cell type that adds nothing to EScrCell.
 */
using UnityEngine;

public class EScrLife : EScrCell
{
}
