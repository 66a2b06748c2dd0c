// Replacement for the page-curl book component: BookPro keeps the current paper and its flipping
// bounds and raises OnFlip; AutoFlip turns one paper left or right within those bounds.
using UnityEngine;
using UnityEngine.Events;

public class BookPro : MonoBehaviour
{
    public int currentPaper;
    public int StartFlippingPaper;
    public int EndFlippingPaper;
    public UnityEvent OnFlip = new UnityEvent();
}

public class AutoFlip : MonoBehaviour
{
    BookPro Book { get { return GetComponent<BookPro>(); } }

    public void FlipRightPage()
    {
        var book = Book;
        if (book.currentPaper > book.EndFlippingPaper) return;
        book.currentPaper++;
        book.OnFlip.Invoke();
    }

    public void FlipLeftPage()
    {
        var book = Book;
        if (book.currentPaper <= book.StartFlippingPaper) return;
        book.currentPaper--;
        book.OnFlip.Invoke();
    }
}
