/*
 * Extracts the modulus and exponent from a Base64 encoded ASN.1 public key by calling
 * Mono.Security.ASN1 through reflection, and hands them back through the ref parameters. The key's
 * second top-level element is a bit string. Its leading byte is dropped, and the rest is parsed
 * again as a sequence whose first element is the modulus and whose second is the exponent.
 */
using System;
using System.Reflection;

internal class RSA
{
    public static void SimpleParseASN1(string publicKey, ref byte[] modulus, ref byte[] exponent)
    {
        byte[] publicKeyAsBase64 = Convert.FromBase64String(publicKey);

        var type = Type.GetType("Mono.Security.ASN1");
        var cons = type.GetConstructor(new Type[] { typeof(byte[]) });
        var asnMain = cons.Invoke(new object[] { publicKeyAsBase64 });
        var props = type.GetProperty("Value");
        var props1 = type.GetProperty("Item");
        var asn1 = props1.GetValue(asnMain, new object[] { 1 });
        var valueee = props.GetValue(asn1, null) as byte[];
        var newBit = new byte[valueee.Length - 1];
        Array.Copy(valueee, 1, newBit, 0, valueee.Length - 1);
        var asnmm = cons.Invoke(new object[] { newBit });
        var asn11 = props1.GetValue(asnmm, new object[] { 0 });
        var asn22 = props1.GetValue(asnmm, new object[] { 1 });
        var valueha = props.GetValue(asn11, null) as byte[];
        var valuehax = props.GetValue(asn22, null) as byte[];

        modulus = valueha;
        exponent = valuehax;
    }
}
