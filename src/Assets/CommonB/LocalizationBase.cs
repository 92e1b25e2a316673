/*
 * Abstract component holding one asset per language and applying the asset whose object name ends
 * with the requested language code, compared case-insensitively.
 */
using System;
using System.Linq;
using UnityEngine;


namespace Assets.CommonB
{

	[ExecuteInEditMode]
	public abstract class LocalizationBase<UNIT> : MonoBehaviour where UNIT : UnityEngine.Object
	{
		public abstract void Execute(UNIT unit);
		
		public UNIT[] units;

		public void Execute (string language)
		{
			UNIT unit = units.Where(delegate(UNIT obj) {
				return obj.name.EndsWith(language, StringComparison.OrdinalIgnoreCase);
			}).FirstOrDefault();
			// When no name matches, FirstOrDefault yields null and that is what gets passed on.
			Execute(unit);
		}		
	}
}
