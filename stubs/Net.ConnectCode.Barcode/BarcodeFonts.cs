// Stands in for Net.ConnectCode.Barcode.BarcodeFonts (ConnectCode barcode fonts .NET encoder,
// not served here). Only Code 128 and only the members UltimoFolio.barCode calls. It really
// encodes: start character, data (set C for all-digit data, else set B), mod-103 check character
// and stop, written in the common Code 128 font layout (value v as char v+32 below 95, else v+100).
namespace Net.ConnectCode.Barcode;

public class BarcodeFonts
{
    public enum BarcodeEnum
    {
        Code128
    }

    public string Data { get; set; }

    public BarcodeEnum BarcodeType { get; set; }

    public string EncodedData { get; private set; }

    public void encode()
    {
        var data = Data ?? "";
        var valores = new List<int>();

        if (data.Length >= 2 && data.All(char.IsAsciiDigit))
        {
            valores.Add(105);
            int i = 0;
            for (; i + 1 < data.Length; i += 2)
                valores.Add((data[i] - '0') * 10 + data[i + 1] - '0');
            if (i < data.Length)
            {
                valores.Add(100);
                valores.Add(data[i] - 32);
            }
        }
        else
        {
            valores.Add(104);
            valores.AddRange(data.Where(c => c >= 32 && c <= 126).Select(c => c - 32));
        }

        int suma = valores[0];
        for (int i = 1; i < valores.Count; i++)
            suma += valores[i] * i;
        valores.Add(suma % 103);
        valores.Add(106);

        EncodedData = new string(valores.Select(v => (char)(v < 95 ? v + 32 : v + 100)).ToArray());
    }
}
