using UnityEngine;

/// <summary>
/// The rolling message box on the main page (an inspector field of IndexUIManager).
/// </summary>
public class UIRollMessageBox : MonoBehaviour
{
}
