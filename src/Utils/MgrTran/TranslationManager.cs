using System.Resources;
using IXVEVO.Vision.Utils.MgrTran.Resources;

namespace IXVEVO.Vision.Utils.MgrTran
{
    /// <summary>
    /// Gives the display text of a message ID from the TRStrings resource.
    /// </summary>
    public static class TranslationManager
    {
        private static readonly ResourceManager resources = new ResourceManager(typeof(TRStrings));

        /// <summary>
        /// The English text of id, or id itself when the resource has none.
        /// </summary>
        public static string GetDisplayMessage(string id)
        {
            string text = id == null ? null : resources.GetString(id);
            return text ?? id;
        }
    }
}
