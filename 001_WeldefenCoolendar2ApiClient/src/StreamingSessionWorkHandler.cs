/*
 * Runs streaming-session work items against a file-storage client: connecting, signing in,
 * uploading from a stream or file, and downloading to progress callbacks or a file. Each DoWork
 * overload wraps its body in DoWorkAction, which resets the action state, reports failures through
 * the work's callback and clears that callback afterwards. The client held in fileStorageClientEx
 * stands for the connection. The connect work creates it, GetFileStorageClientEx checks it
 * together with the sign-in flag before each service call, and CloseAsync swaps it out. A
 * disconnection or end request is stored in Exception and ends every later work with that same
 * error.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using Weldefen.Coolendar2Api.Client.Tags;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.Coolendar2Api.WcfProxies;
using Weldefen.CoolendarCommonApi.Security;

namespace Weldefen.Coolendar2Api.Client
{
	internal class StreamingSessionWorkHandler : WorkHandler
	{
		private StreamingSession streamingSession;
		private IPreferredCultureProvider preferredCultureProvider;
		private FileStorageClientEx fileStorageClientEx;
		private Boolean isSignedIn = false;

		public StreamingSessionWorkHandler(StreamingSession streamingSession, IPreferredCultureProvider preferredCultureProvider) : base(streamingSession)
		{
			this.streamingSession = streamingSession;
			this.preferredCultureProvider = preferredCultureProvider;
		}

		/// <summary>
		/// This is called inside each service lambda rather than once up front, so a close between
		/// calls shows up as NotConnectedException. Works that need authentication also fail until
		/// sign-in has succeeded.
		/// </summary>
		private FileStorageClientEx GetFileStorageClientEx(IStreamingSessionWork work)
		{
			if (work == null)
				throw new ArgumentNullException("work");

			if (IsConnected == false)
				throw NotConnectedException.Instance;

			if ((work.IsAuthenticationRequired == true) && (isSignedIn == false))
				throw NotAuthenticatedException.Instance;

			return fileStorageClientEx;
		}
		
		/// <summary>
		/// This is a sticky failure: it is never cleared in this class, so once it is set no
		/// further work action runs.
		/// </summary>
		private Exception Exception
		{
			get; set;
		}

		/// <summary>
		/// The action runs only while no failure is stored. A disconnection also updates the
		/// session's ConnectionInfo, and an end request becomes SessionAbortedException. Any other
		/// error goes straight to the callback and does not stop later works. The state is reset to
		/// Ready even on failure, and ClearCallback runs last in every case.
		/// </summary>
		private void DoWorkAction(IStreamingSessionWork work, Action action)
		{
			try
			{
				if (Exception == null)
				{
					try
					{
						action();
					}
					catch (Exception exception)
					{
						if (IsDisconnectionRelatedException(exception))
						{
							streamingSession.ConnectionInfo = GetDisconnectedConnectionInfoFrom(exception);
							Exception = exception;
						}
						else if (exception is StatedThreaderEndRequestedException)
							Exception = SessionAbortedException.Instance;
						else
							work.InvokeCallback(exception);
					}
					finally
					{
						try
						{
							SetWorkActionState(work.IsBackground, ActionState.Ready);
						}
						catch (Exception exception)
						{
							work.InvokeCallback(exception);
						}
					}
				}

				// This is also reached when the action was skipped, so each work queued after a
				// failure receives the stored exception.
				if (Exception != null)
					work.InvokeCallback(Exception);
			}
			finally
			{
				work.ClearCallback();
			}
		}

		public Boolean IsConnected
		{
			get { return (fileStorageClientEx != null); }
		}

		public void DoWork(ConnectToFileStorageWork work)
		{
			if (work == null)
				throw new ArgumentNullException("work");

			DoWorkAction(work, () =>
			{
				SetWorkActionState(work.IsBackground, ActionState.ConnectToFileStorage);

				if (work.Addresse == null)
					throw new ArgumentNullException("ConnectToFileStorageWork.Addresse");

				// Connecting while a client already exists just reports success again.
				if (IsConnected == false)
				{
					DoWebServiceAction(() =>
					{
                        FileStorageClientEx newFileStorageClientEx = new FileStorageClientEx(work.Addresse);
                        newFileStorageClientEx.SetPreferredCulture(preferredCultureProvider.ActualPreferredCulture);
                        // The field is assigned only after the culture is set, so IsConnected
                        // never sees a client that is not yet configured.
                        fileStorageClientEx = newFileStorageClientEx;
					});
				}

				work.InvokeCallback(AsyncEndedEventArgs.Success);
			});
		}

		public Boolean IsSignedIn
		{
			get { return isSignedIn; }
		}

		public void DoWork(SignInToFileStorageWork work)
		{
			if (work == null)
				throw new ArgumentNullException("work");

			DoWorkAction(work, delegate
			{
				SetWorkActionState(work.IsBackground, ActionState.SignIn);
				Identity identity = streamingSession.Identity;
				// Ticket sign-in is tried first. A null result means it was rejected, and password
				// sign-in follows only if a password is known.
				SignInResult signInResult = DoWebServiceFunc<SignInResult>(() => GetFileStorageClientEx(work).SignInByTicket(identity.Ticket, false));

				Boolean isSignedInByPassword = false;
				if ((signInResult == null) && (identity.Password != null))
				{
					String publicKey = DoWebServiceFunc<String>(() => GetFileStorageClientEx(work).GetPublicKey());
					// The password is encrypted with the public key fetched from the service
					// before it is sent.
					RsaStringEncrypter rsaStringEncrypter = new RsaStringEncrypter(publicKey);
					// As in the Core sign-in, with crypt type 1 the password is sent as the Base64 of
					// its SHA-256 over UTF-8.
					String password = identity.Password;
					if (DoWebServiceFunc<int>(() => GetFileStorageClientEx(work).GetCryptType()) == 1)
						password = Convert.ToBase64String(new SHA256Managed().ComputeHash(System.Text.Encoding.UTF8.GetBytes(password)));
					signInResult = DoWebServiceFunc<SignInResult>(() => GetFileStorageClientEx(work).SignInByPki(identity.Id, rsaStringEncrypter.Encrypt(password), false));
					isSignedInByPassword = true;
				}

				// A failure closes the whole session, and the message says whether the password or
				// the ticket was rejected.
				if (signInResult == null)
				{
					streamingSession.CloseAsync();
					throw new FailedToAuthenticateException(isSignedInByPassword ? Resources.S_AuthenticationFailedByIdPassword : Resources.S_AuthenticationFailedByTicket);
				}

				streamingSession.ConnectionInfo = ConnectionInfo.Connected;
				// The identity is rebuilt from the sign-in result while keeping the service URI
				// and password for later sign-ins.
				streamingSession.Identity = new Identity(streamingSession.Identity.ServiceUri, signInResult, identity.Password);

				isSignedIn = true;
				work.InvokeCallback(AsyncEndedEventArgs.Success);
			});
		}

		public void DoWork(StreamUploadWork work)
		{
			if (work == null)
				throw new ArgumentNullException("work");

			DoWorkAction(work, () =>
			{
				if (work.Stream == null)
					throw new ArgumentNullException("StreamUploadWork.Stream");

				SetWorkActionState(work.IsBackground, ActionState.UploadStream);

				UploadStream uploadStream = new UploadStream(work.Stream, work.Tag);
				// Upload progress is forwarded to the work's progress callback.
				uploadStream.Progress += (_, e) => work.InvokeProgressCallback(e);

                DoWebServiceAction(() =>
                {
                    GetFileStorageClientEx(work).Upload(work.FileInfoKey, uploadStream);
                });

				// This is raised on the session so its StateChanged subscribers learn of the
				// finished upload before the work's own callback runs.
				streamingSession.Raise(new StateChangedEventArgs(StateType.UploadDownload, TagType.Uploaded, new StreamUploadedTag(work.FileInfoKey, work.Stream)));

				work.InvokeCallback(new AsyncEndedEventArgs(null, work.Tag));
			});
		}

		public void DoWork(FileUploadWork work)
		{
			if (work == null)
				throw new ArgumentNullException("work");

			DoWorkAction(work, () =>
			{
				if (work.FilePath == null)
					throw new ArgumentNullException("FileUploadWork.FilePath");

				SetWorkActionState(work.IsBackground, ActionState.UploadFile);

				// The file is closed after the upload whether or not it succeeded, and errors from
				// closing are ignored.
				FileStream fileStream = null;
				try
				{
					fileStream = File.OpenRead(work.FilePath);

					UploadStream uploadStream = new UploadStream(fileStream, work.Tag);
					uploadStream.Progress += (_, e) => work.InvokeProgressCallback(e);

					DoWebServiceAction(() =>
					{
                        GetFileStorageClientEx(work).Upload(work.FileInfoKey, uploadStream);
					});
				}
				finally
				{
					try
					{
						if (fileStream != null)
							fileStream.Dispose();
					}
					catch { }
				}

				streamingSession.Raise(new StateChangedEventArgs(StateType.UploadDownload, TagType.Uploaded, new FileUploadedTag(work.FileInfoKey, work.FilePath)));

				work.InvokeCallback(new AsyncEndedEventArgs(null, work.Tag));
			});
		}

		/// <summary>
		/// Offset alone means from that offset to the end, and Offset plus Count means one part.
		/// Count without Offset and negative values are rejected.
		/// </summary>
		private static void ValidateDownloadWork(DownloadWork work)
		{
			if (work == null)
				throw new ArgumentNullException("work");

			if ((work.Count != null) && (work.Offset == null))
				throw new ArgumentNullException("DownloadWork.Offset can not be null while DownloadWork.Offset is not null.");

			if ((work.Offset.HasValue == true) && (work.Offset.Value < 0))
				throw new ArgumentException("work.Offset can not be less than zero.");

			if ((work.Count.HasValue == true) && (work.Count.Value < 0))
				throw new ArgumentException("work.Count can not be less than zero.");
		}


		/// <summary>
		/// With no fileStream, the data reaches the caller only through progress callbacks, whose
		/// event args wrap the shared pooled buffer.
		/// </summary>
		private void ProgressDownload(DownloadWork work, FileStream fileStream = null)
		{
			Stream stream = null;
			Byte[] buffer = null;

			try
			{
				// Neither value downloads the whole file, and only Offset downloads from that
				// position. Both values download a part, for example 100 bytes starting at offset
				// 500.
				if ((work.Offset == null) && (work.Count == null))
					stream = GetFileStorageClientEx(work).Download(work.FileInfoKey);
				else if (work.Count == null)
					stream = GetFileStorageClientEx(work).DownloadFrom(work.FileInfoKey, work.Offset.Value);
				else
					stream = GetFileStorageClientEx(work).DownloadPart(work.FileInfoKey, work.Offset.Value, work.Count.Value);
					
				buffer = DownloadBufferPool.Get();

				Int32 readByteCount = 0;

				DownloadProgressEventArgs eventArgs = new DownloadProgressEventArgs(buffer, work.Tag);
				ManualResetEvent waitEvent = new ManualResetEvent(false);
				Exception exception = null;

				// The first pass reports zero bytes before anything is read. Each later pass
				// reports and writes the block from the previous read, and the loop ends after a
				// read returns 0.
				do
				{
					eventArgs.BufferByteCount = readByteCount;
					eventArgs.Proceed(readByteCount);
					work.InvokeProgressCallback(eventArgs);

					// A callback that sets Cancel aborts the download.
					if (eventArgs.Cancel == true)
						throw DownloadCanceledException.Instance;

					if ((fileStream != null) && (readByteCount > 0))
						fileStream.Write(buffer, 0, readByteCount);

					waitEvent.Reset();

					// The read runs on a pool thread, so a stream that sends nothing for 60
					// seconds can be abandoned instead of blocking this worker.
					ThreadPool.QueueUserWorkItem(state =>
					{
						try
						{ readByteCount = stream.Read(buffer, 0, buffer.Length); }
						catch (Exception e)
						{ exception = e; }

						waitEvent.Set();
					});

					// wait for end or idle timeout
					if (waitEvent.WaitOne(60 * 1000) == false)
					{
						// Clearing both makes the finally block skip disposing the stream and
						// returning the buffer to the pool while the abandoned read may still be
						// using them.
						stream = null;
						buffer = null;

						throw new TimeoutException(Resources.StreamingSessionWorkHandler_S_ReceiveByteTimeout);
					}

					// Errors from the pool-thread read are rethrown here on the worker thread.
					if (exception != null)
						throw exception;
				}
				while (readByteCount > 0);
			}
			finally
			{
				if (stream != null)
					stream.Dispose();

				if (buffer != null)
					DownloadBufferPool.Free(buffer);
			}
		}

		public void DoWork(StreamDownloadWork work)
		{
			if (work == null)
				throw new ArgumentNullException("work");

			DoWorkAction(work, () =>
			{
				ValidateDownloadWork(work);

				SetWorkActionState(work.IsBackground, ActionState.DownloadStream);

				DoWebServiceAction(() => ProgressDownload(work));

				streamingSession.Raise(new StateChangedEventArgs(StateType.UploadDownload, TagType.Downloaded, new StreamDownloadedTag(work.FileInfoKey, work.Offset, work.Count)));

				work.InvokeCallback(new AsyncEndedEventArgs(null, work.Tag));
			});
		}

		public void DoWork(FileDownloadWork work)
		{
			if (work == null)
				throw new ArgumentNullException("work");

			DoWorkAction(work, () =>
			{
				ValidateDownloadWork(work);

				// Whitespace-only paths are rejected too.
				if (String.IsNullOrWhiteSpace(work.FilePath))
					throw new ArgumentNullException("FileDownloadWork.FilePath");

				SetWorkActionState(work.IsBackground, ActionState.DownloadFile);

				DoWebServiceAction(() =>
				{
					FileStream fileStream = null;

					try
					{
						// Missing parent folders are created first.
						Directory.CreateDirectory(Path.GetDirectoryName(work.FilePath));

						// Continuing appends to the existing file and requires it to exist.
						// Otherwise any old file is deleted and written anew.
						if (work.IsContinued == true)
						{
							if (File.Exists(work.FilePath) == false)
								throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, Resources.StreamingSessionWorkHandler_S_CanNotContinueDownloadBecauseTheFileDoesNotExist, work.FilePath));

							fileStream = File.Open(work.FilePath, FileMode.Append, FileAccess.Write, FileShare.None);
						}
						else
						{
							File.Delete(work.FilePath);
							fileStream = File.OpenWrite(work.FilePath);
						}

						ProgressDownload(work, fileStream);
					}
					catch (Exception)
					{
						// On failure, a file that stayed empty is deleted, while a partly written
						// file stays on disk.
						if (fileStream != null)
						{
							fileStream.Dispose();

							try
							{
								var file = new System.IO.FileInfo(work.FilePath);
								if (file.Length == 0)
									File.Delete(work.FilePath);
							}
							catch { }
						}

						throw;
					}
					finally
					{
						if (fileStream != null)
							fileStream.Dispose();
					}
				});

				streamingSession.Raise(new StateChangedEventArgs(StateType.UploadDownload, TagType.Downloaded, new FileDownloadedTag(work.FileInfoKey, work.Offset, work.Count, work.FilePath, work.IsContinued)));

				work.InvokeCallback(new AsyncEndedEventArgs(null, work.Tag));
			});
		}
		
		/// <summary>
		/// Clearing the field first makes IsConnected false and makes later GetFileStorageClientEx
		/// calls fail at once. The old client is closed on a pool thread, Abort is tried if Close
		/// throws, and errors from both are swallowed.
		/// </summary>
		public override void CloseAsync()
		{
			FileStorageClientEx prevFileStorageClientEx = fileStorageClientEx;
			fileStorageClientEx = null;

			if (prevFileStorageClientEx != null)
			{
				ThreadPool.QueueUserWorkItem(state =>
				{
					if (prevFileStorageClientEx != null)
					{
						try
						{
							prevFileStorageClientEx.Close();
						}
						catch
						{
							try
							{
								prevFileStorageClientEx.Abort();
							}
							catch
							{

							}
						}
					}
				});
			}
		}
	}
}
