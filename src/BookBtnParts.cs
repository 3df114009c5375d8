/*
 * Holds a book button's icon image, right-to-left title text and fallback icon.
 */
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

public class BookBtnParts : MonoBehaviour
{
    public RawImage iconBook;
    public RTLTextMeshPro titleBook;
    public Texture emptyIcon;
}
