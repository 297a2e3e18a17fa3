/*
 * Inspector property attribute with no settings of its own.
 */
using UnityEngine;

namespace Spine.Unity
{
	public class SpineAtlasRegion : PropertyAttribute
    {
		public SpineAtlasRegion () { }
	}
}
