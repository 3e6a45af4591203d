// Stand-in for the Doozy UI kit's navigation graph (Doozy.Engine.Nody.GraphController): a named
// controller whose nodes each show one view; going to a node shows its view and hides the others.
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine.UI;
using UnityEngine;

namespace Doozy.Engine.Nody
{
    public class GraphController : MonoBehaviour
    {
        private static readonly List<GraphController> controllers = new List<GraphController>();

        public string ControllerName;

        /// <summary>The graph's nodes: each is named after the view it shows.</summary>
        public List<UIView> Nodes = new List<UIView>();

        public static GraphController Get(string controllerName) =>
            controllers.FirstOrDefault(c => c && c.ControllerName == controllerName);

        void Awake()
        {
            controllers.Add(this);
        }

        void OnDestroy()
        {
            controllers.Remove(this);
        }

        public void GoToNodeByName(string nodeName)
        {
            Debug.Log("[graph] " + ControllerName + " -> " + nodeName);
            foreach (var view in Nodes)
            {
                if (view.ViewName == nodeName) view.Show();
                else view.Hide();
            }
        }
    }
}
