/*
 * Decides whether an executable may be run by checking its Authenticode signature in three stages.
 * The signing certificate is first extracted from the file. WinVerifyTrust then confirms that the
 * signature covers the file's current content. Finally an X509 chain is built for the certificate,
 * and its subject must exactly equal TrustedAxisPublisher. A failing stage returns false and logs
 * a warning; chain and element statuses are only logged and do not change the result.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace ClientService.Private
{
	internal static class FileSignature
	{
		/// <summary>
		/// Compared with the certificate's full subject distinguished name by exact, case-sensitive
		/// string equality, so component order and spacing must match.
		/// </summary>
		private static readonly string TrustedAxisPublisher = "CN=Contoso Devices Ltd, O=Contoso Devices Ltd, L=Springfield, C=SE";

		/// <summary>
		/// Passed to WinVerifyTrust as the action to perform.
		/// </summary>
		private static readonly Guid WintrustActionGenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

		/// <summary>
		/// Managed mirror of the native structure that names the file to verify. It is marshalled
		/// by position, so field order and types must match the native layout.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct WinTrustFileInfo
		{
			public uint cbStruct;
			public IntPtr pcwszFilePath;
			public IntPtr hFile;
			public IntPtr pgKnownSubject;
		}

		/// <summary>
		/// Managed mirror of the native trust data structure; fields not set in
		/// IsFileIntegrityValid stay zero.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct WinTrustData
		{
			public uint cbStruct;
			public IntPtr pPolicyCallbackData;
			public IntPtr pSIPClientData;
			public uint dwUIChoice;
			public uint fdwRevocationChecks;
			public uint dwUnionChoice;
			public IntPtr pFile;
			public uint dwStateAction;
			public IntPtr hWVTStateData;
			public IntPtr pwszURLReference;
			public uint dwProvFlags;
			public uint dwUIContext;
		}

		[DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
		private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WinTrustData pWVTData);

		/// <summary>
		/// Returns true only when WinVerifyTrust returns 0. Both native buffers are freed in
		/// finally, after the call, because the native structures point into them.
		/// </summary>
		private static bool IsFileIntegrityValid(string filePath)
		{
			var path = Marshal.StringToHGlobalUni(filePath);
			var pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
			try
			{
				// cbStruct must hold the struct size so the native API can tell which layout it
				// received.
				var fileInfo = new WinTrustFileInfo { cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)), pcwszFilePath = path };
				Marshal.StructureToPtr(fileInfo, pFile, false);
				var data = new WinTrustData
				{
					cbStruct = (uint)Marshal.SizeOf(typeof(WinTrustData)),
					dwUIChoice = 2,
					fdwRevocationChecks = 0,
					dwUnionChoice = 1,
					pFile = pFile,
				};
				return WinVerifyTrust(IntPtr.Zero, WintrustActionGenericVerifyV2, ref data) == 0;
			}
			finally
			{
				Marshal.FreeHGlobal(pFile);
				Marshal.FreeHGlobal(path);
			}
		}

		public static bool IsValidSignature(string filePath)
		{
			EventLogWriter.Debug("Validate: " + filePath);

			X509Certificate2 certificate;

			try
			{
				// Throws when the file carries no signature; any non-fatal exception here is
				// treated as unsigned.
				certificate = new X509Certificate2(X509Certificate.CreateFromSignedFile(filePath));
			}
			catch (Exception e) when (e.IsNotFatal())
			{
				EventLogWriter.Warn("No digital signature found " + e.Message);
				return false;
			}

			// Reading the certificate does not show whether the file changed after signing, so the
			// content is checked separately.
			if (!IsFileIntegrityValid(filePath))
			{
				EventLogWriter.Warn("Digital signature does not match file content: " + filePath);
				return false;
			}

			// Revocation is not checked, and unknown revocation status is ignored at every level
			// of the chain.
			var chain = new X509Chain
			{
				ChainPolicy =
				{
					RevocationFlag = X509RevocationFlag.ExcludeRoot,
					RevocationMode = X509RevocationMode.NoCheck,
					VerificationFlags = X509VerificationFlags.IgnoreEndRevocationUnknown |
							 X509VerificationFlags.IgnoreCtlSignerRevocationUnknown |
							 X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown |
							 X509VerificationFlags.IgnoreRootRevocationUnknown,
				},
			};

			// Build returns false when the chain cannot reach a trusted root or has errors the
			// verification flags do not cover.
			var chainWasBuilt = chain.Build(certificate);
			EventLogWriter.Debug("Chain error status length: " + chain.ChainStatus.Length);

			if (chain.ChainStatus.Length > 0)
			{
				EventLogWriter.Warn("Chain error status length: " + chain.ChainStatus.Length);
				
				for (var i = 0; i < chain.ChainStatus.Length; i++)
				{
					EventLogWriter.Warn("Chain status: " + chain.ChainStatus[i].Status);
					EventLogWriter.Warn("Chain status: " + chain.ChainStatus[i].StatusInformation);
				}
			}

			var enumerator = chain.ChainElements.GetEnumerator();

			while (enumerator.MoveNext())
			{
				var element = enumerator.Current;
				EventLogWriter.Debug("Element issuer name: " + element.Certificate.Issuer);
				EventLogWriter.Debug("Element certificate valid until: " + element.Certificate.NotAfter);
				EventLogWriter.Debug("Element information: " + element.Information);
				EventLogWriter.Debug("Element error status length: " + element.ChainElementStatus.Length);

				if (element.ChainElementStatus.Length > 0)
				{
					EventLogWriter.Warn("Element error status number" + element.ChainElementStatus.Length);

					for (var i = 0; i < element.ChainElementStatus.Length; i++)
					{
						EventLogWriter.Warn("Element status: " + element.ChainElementStatus[i].Status);
						EventLogWriter.Warn("Element status: " + element.ChainElementStatus[i].StatusInformation);
					}
				}
			}

			// The subject comparison runs only for a built chain; an unbuilt chain always yields
			// false.
			if (chainWasBuilt)
			{
				var isValidSignature = certificate.SubjectName.Name == TrustedAxisPublisher;
				EventLogWriter.Debug("Is Valid Signature: " + isValidSignature);
				EventLogWriter.Debug("Publisher Information : " + certificate.SubjectName.Name);
				EventLogWriter.Debug("Valid From: " + certificate.GetEffectiveDateString());
				EventLogWriter.Debug("Valid To: " + certificate.GetExpirationDateString());
				EventLogWriter.Debug("Issued By: " + certificate.Issuer);

				return isValidSignature;
			}

			EventLogWriter.Warn("Chain Not Valid (certificate is probably self-signed or no longer valid)");
			return false;
		}
	}
}
