/*
 * Drives a book panel: the last and next buttons flip pages through AutoFlip, each flip shows only
 * the buttons that can still move, and a tap anywhere fades the panel out and hides it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class BookBox : MonoBehaviour ,IPointerDownHandler {
	public CanvasGroup canvasGrop;//用于处理透明度的组件
	public Button last;
	public Button next;
	private AutoFlip autoFlip;//用于翻页的脚本
	private BookPro bookPro;//用于读写数据的脚本
	private void Start()
	{
		var book = transform.Find("box/book");
		autoFlip = book.GetComponent<AutoFlip>();
		bookPro = book.GetComponent<BookPro>();
		last.onClick.AddListener(autoFlip.FlipLeftPage);
		next.onClick.AddListener(autoFlip.FlipRightPage);
		
		bookPro.OnFlip.AddListener(() =>
		{
			// last shows only past StartFlippingPaper, and next shows while currentPaper is at
			// most EndFlippingPaper.
			last.gameObject.SetActive(bookPro.currentPaper > bookPro.StartFlippingPaper);
			next.gameObject.SetActive(bookPro.currentPaper <= bookPro.EndFlippingPaper);
		});

	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Finishes all running tweens, including an earlier fade, before the new one starts.
		DOTween.CompleteAll();
		canvasGrop.alpha = 1;
		DOTween.To(() => canvasGrop.alpha, x => canvasGrop.alpha = x, 0, 0.5F).OnComplete(() =>
		{
			// Alpha is reset after hiding so the panel is opaque when shown again.
			canvasGrop.alpha = 1;
			gameObject.SetActive(false);
		});
		
	}
	
}
