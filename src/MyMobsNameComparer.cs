using System;
using System.Collections;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win;

namespace FrogDMG
{
	#region Class MyMobsNameComparer
	/// <summary> Class: MyMobsNameComparer
	/// Compares mob names without regard to case.
	/// 		</summary>
	internal class MyMobsNameComparer : IEqualityComparer
	{
        /// <summary>
        /// Uses the invariant culture, so name matching does not change with the user's regional
        /// settings.
        /// </summary>
        private CaseInsensitiveComparer myComparer = CaseInsensitiveComparer.DefaultInvariant; 
        // This should create a case-insensitive comparer using the invariant (i.e. default) culture
	 
        public bool Equals(Object x, Object y)
        {
            if (myComparer.Compare(x, y) == 0)
            {
                return (true); // strings are equal
            }
            else
            {
                return (false);
            }
        }

        /// <summary>
        /// Must agree with Equals: names that compare equal ignoring case have to hash alike, so
        /// the key is lowered before hashing.
        /// </summary>
        public int GetHashCode(Object obj)
        {
            // here we use the hashcode of the case-converted(!) object
            return obj.ToString().ToLowerInvariant().GetHashCode();
        }
	}
	#endregion
}
