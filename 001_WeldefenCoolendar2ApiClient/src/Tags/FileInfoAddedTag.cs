/*
 * Tag announcing an added FileInfo; only this assembly can construct it.
 */
namespace Weldefen.Coolendar2Api.Client.Tags
{
    using Weldefen.Coolendar2Api.DataContracts;

    public class FileInfoAddedTag : AddedTag<FileInfo>
    {
        internal FileInfoAddedTag(FileInfo target)
            : base(target)
        {
        }
    }
}
