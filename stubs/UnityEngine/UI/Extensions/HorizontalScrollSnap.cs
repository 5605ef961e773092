// Stand-in for UnityEngine.UI.Extensions.HorizontalScrollSnap (UI Extensions package): a paged horizontal
// scroll that opens on StartingScreen; CurrentPage is the page shown.
namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int StartingScreen;
        private int currentPage;

        public int CurrentPage
        {
            get { return currentPage; }
        }

        private void Start()
        {
            currentPage = StartingScreen;
        }
    }
}
