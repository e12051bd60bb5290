/*
 * Defines read-only marker objects that describe a result: a deleted key, a changed or added
 * object, or a finished download. The generic DeletedTag, ChangedTag and AddedTag classes hold the
 * key or target. Their subclasses fix the type argument and add IsSync or expose Key under another
 * name. Every concrete tag constructor is internal, so only this assembly builds them, and the
 * property setters are private.
 */
using System;
using Weldefen.Coolendar2Api.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Tags
{
    /// <summary>
    /// For internal use only.
    /// </summary>
    /// <exclude />
    public abstract class Tag
    {
        /// <summary>
        /// For internal use only.
        /// </summary>
        protected Tag()
        {
        }
    }

    /// <summary>
    /// The key gets no null check, unlike the targets of ChangedTag and AddedTag; an int key such
    /// as a folder key accepts any value, including 0.
    /// </summary>
    public class DeletedTag<TKey> : Tag
    {
        internal DeletedTag(TKey key)
        {
            Key = key;
        }

        #region Public members

        /// <summary>
        /// Gets a key that refers to a deleted resource.
        /// </summary>
        public TKey Key { get; private set; }

        #endregion
    }

    /// <summary>
    /// An object that indicates a folder is deleted.
    /// </summary>
    public class FolderDeletedTag : DeletedTag<int>
    {
        internal FolderDeletedTag(int key)
            : base(key)
        {
        }
    }

    /// <override />
    public class ChangedTag<T> : Tag
    {
        /// <summary>
        /// Target must not be null. For the Folder and FileLink types used below, a null argument
        /// throws ArgumentNullException; for a non-nullable value type as T, the comparison is
        /// always false.
        /// </summary>
        internal ChangedTag(T target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));

            Target = target;
        }

        #region Public members

        /// <summary>
        /// Gets a target object that has been changed.
        /// </summary>
        public T Target { get; private set; }

        #endregion
    }

    /// <summary>
    /// An object that indicates a folder is changed.
    /// </summary>
    public class FolderChangedTag : ChangedTag<Folder>
    {
        internal FolderChangedTag(Folder target)
            : base(target)
        {
        }
    }

    /// <override />
    public class AddedTag<T> : Tag
    {
        /// <summary>
        /// AddedTag applies the same null rule as ChangedTag.
        /// </summary>
        internal AddedTag(T target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));

            Target = target;
        }

        #region Public members

        /// <summary>
        /// Gets a target object that has been added.
        /// </summary>
        public T Target { get; private set; }

        #endregion
    }

    /// <summary>
    /// An object that indicates a folder is added.
    /// </summary>
    public class FolderAddedTag : AddedTag<Folder>
    {
        internal FolderAddedTag(Folder target)
            : base(target)
        {
        }
    }

    public class FileLinkChangedTag : ChangedTag<FileLink>
    {
        /// <summary>
        /// IsSync is stored beside the target; FileLinkChangedTag, FileLinkDeletedTag and
        /// FileLinkAddedTag each carry it, and the folder tags do not.
        /// </summary>
        internal FileLinkChangedTag(FileLink target, bool isSync)
            : base(target)
        {
            IsSync = isSync;
        }

        #region Public members

        public bool IsSync { get; private set; }

        #endregion
    }

    public class FileLinkDeletedByFileInfoKeyTag : DeletedTag<int>
    {
        internal FileLinkDeletedByFileInfoKeyTag(int key)
            : base(key)
        {
        }

        #region Public members

        /// <summary>
        /// FileInfoKey returns the inherited Key under another name, so both properties always give
        /// the same int.
        /// </summary>
        public int FileInfoKey { get { return Key; } }

        #endregion
    }

    public class FileLinkDeletedByTargetTag : DeletedTag<FileLinkTarget>
    {
        internal FileLinkDeletedByTargetTag(FileLinkTarget key)
            : base(key)
        {
        }

        #region Public members

        /// <summary>
        /// Target likewise returns Key, here a FileLinkTarget rather than an int.
        /// </summary>
        public FileLinkTarget Target { get { return Key; } }

        #endregion
    }

    public class FileLinkDeletedTag : DeletedTag<FileLinkKey>
    {
        internal FileLinkDeletedTag(FileLinkKey key, bool isSync)
            : base(key)
        {
            IsSync = isSync;
        }

        #region Public members

        public bool IsSync { get; private set; }

        #endregion
    }

    public class FileLinkAddedTag : AddedTag<FileLink>
    {
        internal FileLinkAddedTag(FileLink target, bool isSync)
            : base(target)
        {
            IsSync = isSync;
        }

        #region Public members

        public bool IsSync { get; private set; }

        #endregion
    }

    /// <override />
    public abstract class DownloadedTag : Tag
    {
        /// <summary>
        /// Offset and Count are nullable and stored as given; no range or sign check is made here.
        /// </summary>
        internal DownloadedTag(int fileInfoKey, long? offset, long? count)
        {
            FileInfoKey = fileInfoKey;
            Offset = offset;
            Count = count;
        }

        #region Public members

        public int FileInfoKey { get; private set; }

        public long? Offset { get; private set; }

        public long? Count { get; private set; }

        #endregion
    }

    public class FileDownloadedTag : DownloadedTag
    {
        /// <summary>
        /// FilePath is stored without a null check, unlike the targets of changed and added tags.
        /// </summary>
        internal FileDownloadedTag(int fileInfoKey, long? offset, long? count, string filePath, bool isContinued)
            : base(fileInfoKey, offset, count)
        {
            FilePath = filePath;
            IsContinued = isContinued;
        }

        #region Public members

        public string FilePath { get; private set; }

        public bool IsContinued { get; private set; }

        #endregion
    }

    /// <summary>
    /// This class adds no members, so only its type sets it apart from FileDownloadedTag.
    /// </summary>
    public class StreamDownloadedTag : DownloadedTag
    {
        internal StreamDownloadedTag(int fileInfoKey, long? offset, long? count)
            : base(fileInfoKey, offset, count)
        {
        }
    }
}
