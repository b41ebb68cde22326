/*
 * Checks a digit string with the Luhn sum. Null, empty or any non-digit input fails.
 */
namespace Obverio.App.Banca.Models.Helpers;

/// <summary>
/// Luhn (mod 10) check of a card number.
/// </summary>
public static class LuhnValidator
{
    public static bool ValidateLuhn(string number)
    {
        if (string.IsNullOrEmpty(number) || !number.All(char.IsDigit))
            return false;

        int suma = 0;
        for (int i = 0; i < number.Length; i++)
        {
            int digito = number[number.Length - 1 - i] - '0';
            // Every second digit from the right is doubled, and 9 is taken off when the result is
            // above 9. For 79927398713 the sum is 70, so the number passes.
            if (i % 2 == 1)
            {
                digito *= 2;
                if (digito > 9)
                    digito -= 9;
            }
            suma += digito;
        }
        return suma % 10 == 0;
    }
}
