/* Stand-in for the Windows-only LordeNix.Utils.dll: under Mono there is no CryptoAPI chain policy
   to install, so the one function the program calls reports success. */
int InstallCertDllVerifyCertificateChainPolicy(void) { return 0; }
