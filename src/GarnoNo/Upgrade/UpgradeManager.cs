/*
 * Singleton holding the inspector-edited, reorderable list of upgrade entries, each pairing an
 * UpgradeInfo setup with its economy state, and finding entries by Id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GarnoNo;

namespace GarnoNo.Upgrade
{
	[Serializable]
	public class UpgradeUserDetail : Economy.UpgradeableItem<UpgradeInfo>
	{
		
	}

	public class UpgradeManager : MonoSingleton<UpgradeManager> {
	
		[SerializeField] [Reorderable("Upgrade Details", true, true, true)]
		public ReorderableUpgradeList UpgradeInfo;

        /// <summary>
        /// Scans the list in order and returns the first entry whose Setup.Id matches, so a
        /// repeated Id hides later entries; returns null when nothing matches.
        /// </summary>
        public UpgradeUserDetail GetUpgradeWithId(int id)
        {
            foreach (UpgradeUserDetail upgradeDetail in UpgradeInfo.List)
            {
                if (upgradeDetail.Setup.Id == id) return upgradeDetail;
            }

            return null;
        }
	}
}
