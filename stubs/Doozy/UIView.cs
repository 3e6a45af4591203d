// Stand-in for the Doozy UI kit's views (Doozy.Engine.UI.UIView): a screen known by its category and
// name that is shown or hidden; its object stays active while hidden, as Doozy keeps it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Doozy.Engine.UI
{
    public class UIView : MonoBehaviour
    {
        private static readonly List<UIView> views = new List<UIView>();

        public string ViewCategory;
        public string ViewName;
        public bool IsVisible = true;

        public bool IsHidden => !IsVisible;

        public static List<UIView> GetViews(string viewCategory, string viewName) =>
            views.Where(v => v && v.ViewCategory == viewCategory && v.ViewName == viewName).ToList();

        void Awake()
        {
            views.Add(this);
        }

        void OnDestroy()
        {
            views.Remove(this);
        }

        public void Show()
        {
            IsVisible = true;
        }

        public void Hide()
        {
            IsVisible = false;
        }
    }
}
