// Stand-in for the maker's BouncyCastleEx: conversion of .NET certificates to BouncyCastle ones.
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Security;

namespace SPS.Crypto
{
    public static class BouncyCastleEx
    {
        public static Org.BouncyCastle.X509.X509Certificate ConvertCertificate(X509Certificate2 Certificate)
        {
            return DotNetUtilities.FromX509Certificate(Certificate);
        }
    }
}
