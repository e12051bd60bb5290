/*
 * Holds a file's name, size and creation time as a serializable data contract built on
 * DataContractBase, with every serialized property set through the base SetProperty. Callers can
 * reset it to defaults, copy another instance with Import, tidy its values with Normalize and
 * check them with Validate. Validate hands the name and size checks to the static validators on
 * the FileInfo type. Equality compares base state and all three fields, while hashing uses only
 * the name.
 */
using System;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;


namespace Weldefen.Coolendar2Api.WcfServices.DataContracts
{
    [DataContract]
    public class FileMetadata : DataContractBase, IEquatable<FileMetadata>
    {
        private string name;
        private long size;
        private DateTimeOffset createDate;


        public FileMetadata()
        {
        }

        public FileMetadata(bool createDefault)
            : base(createDefault)
        {
        }

        public FileMetadata(FileMetadata objectToImport)
        {
            Import(objectToImport);
        }


        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            this.Name = "Unnamed file";
            this.Size = 0;
            // The default creation time is the moment of the reset, so two instances reset at
            // different times do not compare equal.
            this.CreateDate = DateTimeOffset.Now;
        }

        [DataMember]
        public string Name { get { return name; } set { SetProperty(ref name, value); } }

        [DataMember]
        public long Size { get { return size; } set { SetProperty(ref size, value); } }

        [DataMember]
        public DateTimeOffset CreateDate { get { return createDate; } set { SetProperty(ref createDate, value); } }

        /// <summary>
        /// This property is not marked DataMember, so it is not serialized; it converts CreateDate
        /// to the machine's local time each time it is read.
        /// </summary>
        public DateTime LocalCreateDate { get { return this.CreateDate.LocalDateTime; } }


        public override void Normalize()
        {
            base.Normalize();
            // A blank name such as "   " becomes null, so Equals and GetHashCode treat it the same
            // as a missing name.
            if (string.IsNullOrWhiteSpace(this.Name)) this.Name = null;
            // A negative size such as -5 is set to 0.
            if (this.Size < 0L) this.Size = 0L;
        }

        public void Import(FileMetadata objectToImport)
        {
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");
            // Base state is copied first, then the three fields, each through its setter.
            base.Import(objectToImport);
            this.Name = objectToImport.Name;
            this.Size = objectToImport.Size;
            this.CreateDate = objectToImport.CreateDate;
        }


        public override int GetHashCode()
        {
            // Hashing on Name alone stays consistent with Equals, because equal objects always
            // share a name; a null name hashes to -1.
            if (this.Name == null) return -1;
            return this.Name.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FileMetadata);
        }

        public bool Equals(FileMetadata other)
        {
            //Check whether the compared object is null. 
            if (object.ReferenceEquals(other, null)) return false;
            return
                base.Equals(other) &&
                this.Name == other.Name &&
                this.Size == other.Size &&
                this.CreateDate == other.CreateDate;
        }


        public static void ValidateName(string name)
        {
             Weldefen.Coolendar2Api.DataContracts.FileInfo.ValidateName(name);
        }

        public void ValidateName()
        {
            ValidateName(this.Name);
        }

        public static void ValidateSize(long size)
        {
            Weldefen.Coolendar2Api.DataContracts.FileInfo.ValidateSize(size);
        }

        public void ValidateSize()
        {
            ValidateSize(this.Size);
        }

        public override void Validate()
        {
            // Base checks run first, then the name, then the size.
            base.Validate();
            ValidateName();
            ValidateSize();
        }
    }
}
