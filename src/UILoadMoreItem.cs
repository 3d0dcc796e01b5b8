/*
 * Holds inspector references for a load-more row's root, text, arrow and loading object.
 */
using UnityEngine;
using UnityEngine.UI;
public class UILoadMoreItem : MonoBehaviour
{
	public GameObject mRoot;

	public Text mText;

	public GameObject mArrow;

	public GameObject mLoading;

	public UILoadMoreItem()
	{
	}
}
