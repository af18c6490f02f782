using UnityEngine;

[ ExecuteInEditMode ]
public class VersioIncrement : MonoBehaviour {

    public string VersionNumber;

	/// <summary>
	/// Sets VersionNumber to "1.0." followed by the local date as yyMMdd, then ".b".
	/// </summary>
	public void Refresh () 
    {
        System.DateTime now = System.DateTime.Now;

        VersionNumber = "1.0." + now.ToString( "yyMMdd" ) + ".b";
	}
}
