/*
 * Serializable, concrete list of UpgradeUserDetail entries for the reorderable inspector drawer.
 */
using System;
using GarnoNo.Economy;

namespace GarnoNo.Upgrade
{
    [Serializable]
	public class ReorderableUpgradeList : ReorderableList<UpgradeUserDetail>
	{

    }
}
