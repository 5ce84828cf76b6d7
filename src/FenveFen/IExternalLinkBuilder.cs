/*
 * Declares two small contracts: one creates and destroys a link, and one shows or hides a view.
 */
using AdsInterop;

namespace FenveFen
{
    public interface IExternalLinkBuilder
    {
        void CreateLink();
        void DestroyLink();
    }
    public interface IExternalLinkView
    {
        bool IsStatic { get; }
        void Show(bool param);
    }
}
