/*
 * Drives a fiscal thermal printer through an ActiveX control on a serial port, using settings from
 * UserSettings.CurrentSettings. Connect opens and checks the port. PrintReceipt always disconnects
 * in its finally block, so each receipt needs a fresh Connect. PrintReceipt first checks every
 * positive-priced product and aborts if any is rejected. It then sends the header, lines, tax
 * number, discount, payment and closing, and reads back the receipt number.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PelneRel.Api;

namespace PelneRel.Printers
{
	internal class Thermal : IPrinter
	{
		public AxTHERMALLIBLib.AxThermalLib lvThermal;
		public int ConnectionNumber { get; set; } = -1;

		public bool Connect()
		{
			try
			{
				lvThermal = new AxTHERMALLIBLib.AxThermalLib();
				lvThermal.CreateControl();

				// Only COM port names pass, such as "COM3" or "com12"; "COM0" or any other value
				// throws.
				if (!Regex.Match(UserSettings.CurrentSettings.Connection, "^COM[1-9][0-9]*$", RegexOptions.IgnoreCase).Success)
				{
					throw new Exception("Nieznana metoda połączenia z drukarką!");
				}
				// A FlowControl of 1 turns on flow control. The speed must parse as an integer, or
				// Int32.Parse throws into the catch. A result of 0 means the port opened.
				ConnectionNumber = lvThermal.THLOpenPortEx(UserSettings.CurrentSettings.FlowControl == 1, UserSettings.CurrentSettings.Connection, Int32.Parse(UserSettings.CurrentSettings.ComPortSpeed));
				if(ConnectionNumber == 0)
				{
					string result = lvThermal.THLSendDLE();
					// Connect returns false unless the status reply contains all three markers.
					if (result.IndexOf("ONL=1") == -1 || result.IndexOf("PE/AKK=0") == -1 || result.IndexOf("ERR=0") == -1)
					{
						return false;
					}
					result = lvThermal.THLSendENQ();
					if (result.IndexOf("PAR=0") == -1)
					{
						return false;
					}
					result = Frame("#v");
					// Logs the text between "#R" and the first '/', so a reply "x#R1.02/y" logs
					// "1.02".
					int move = (result.IndexOf("#R") + 2);
					int znakow = result.IndexOf(@"/") - move;
					string pierwsza = result.Substring(move, znakow);
					Log(pierwsza, "Connect");

					return true;
				}
				else
				{
					throw new Exception(UserSettings.CurrentSettings.Connection + " | " + ConnectionNumber);
				}
			}
			catch (Exception ex)
			{
				Functions.Logs("Thermal->Connect: " + ex.Message);
				lvThermal.Dispose();
				return false;
			}
		}
		public void Log(string Message, string Method)
		{
			Functions.Logs("Thermal->" + Method+ ": " + Message);
		}
		public string Frame(string request)
		{
			try{
				// Returns null when the send code is non-zero or the control throws; callers treat
				// that as failure.
				int odpowiedz = lvThermal.THLSend(request, 1, 1);
				if (odpowiedz != 0)
				{
					throw new Exception("Błąd ramki: (" + request + ") = " + odpowiedz);
				}
				else
				{
					return lvThermal.THLReceive();
				}
			}
			catch (Exception ex)
			{
				Functions.Logs("Thermal->Frame: " + ex.Message);
				return null;
			}
		}
		public void Disconnect()
		{
			try
			{
				lvThermal.THLClosePort(); lvThermal.Dispose();
			}
			catch (Exception ex)
			{
				Functions.Logs("Thermal->Disconnect: " + ex.Message);
			}
		}
		public string GetFooter(Receipt receipt)
		{
			string stopkaText = "";

			// The numbers are cut to 30 characters inside the receipt object itself, so the caller
			// also sees the shortened values.
			if(receipt.NrZamowienia.Length > 30)
				receipt.NrZamowienia = receipt.NrZamowienia.Substring(0, 30);
			if (receipt.NumerParagonu.Length > 30)
				receipt.NumerParagonu = receipt.NumerParagonu.Substring(0, 30);

			// Stopka picks the footer layout. With order 123 and receipt 456, value 1 gives "#123"
			// in the first branch and "#123#" in the second. Value 2 gives "456", 3 gives "123",
			// and 4 gives "#123#456" in the second branch only. Any other value gives an empty
			// footer.
			if (UserSettings.CurrentSettings.Protocol.Equals("Novitus"))
				switch (UserSettings.CurrentSettings.Stopka)
				{
					case 1:
						stopkaText += '#' + receipt.NrZamowienia;
						break;
					case 2:
						stopkaText += receipt.NumerParagonu;
						break;
					case 3:
						stopkaText += receipt.NrZamowienia;
						break;
				}
			else
				switch (UserSettings.CurrentSettings.Stopka)
				{
					case 1:
						stopkaText += '#' + receipt.NrZamowienia + '#';
						break;
					case 2:
						stopkaText += receipt.NumerParagonu;
						break;
					case 3:
						stopkaText += receipt.NrZamowienia;
						break;
					case 4:
						stopkaText += '#' + receipt.NrZamowienia + '#' + receipt.NumerParagonu;
						break;
				}

			return stopkaText;
		}
		public (int ret, string id) PrintReceipt(List<Product> products, Receipt receipt)
		{
			int result = -1;
			bool anyLocked = false;

			try {
				foreach (Product product in products)
				{
					// Names are shortened in place, so both passes send the same text and the
					// caller keeps it.
					if (product.Name.Length > UserSettings.CurrentSettings.ProductLength)
						product.Name = product.Name.Substring(0, UserSettings.CurrentSettings.ProductLength);

					if (UserSettings.CurrentSettings.AddPtuLetter)
					{
						// This leaves room for the tax letter. With ProductLength 40, a
						// 45-character name becomes 39 and takes the letter directly, ending at
						// 40. A 20-character name takes a space and the letter, ending at 22.
						if (product.Name.Length > UserSettings.CurrentSettings.ProductLength-1)
							product.Name = product.Name.Substring(0, UserSettings.CurrentSettings.ProductLength - 1);
						if (product.Name.Length < UserSettings.CurrentSettings.ProductLength-2)
                        {
							product.Name = product.Name + " " + GetPTULetter(product.Tax_rate);
                        }
                        else
                        {
							product.Name += GetPTULetter(product.Tax_rate);
						}
					}
					// Only positive prices are checked here; zero and negative prices go to the
					// discount total in the second pass.
					if (product.Price_brutto > 0)
					{
						string odpowiedz = Frame("$g" + product.Name + (char)13 + GetPTULetter(product.Tax_rate) + '/');
						Log("$g" + product.Name + (char)13 + GetPTULetter(product.Tax_rate) + '/', "tw");
						if (odpowiedz == null)
						{
							anyLocked = true;
							Log("Towar błąd '" + product.Name + "'", "PrintReceipt");
						}
						else if (odpowiedz.IndexOf("$G1") > -1)
						{
							// A reply containing "$G1" rejects the product, and the text between
							// its first two '/' is logged as the rate.
							int moveB = (odpowiedz.IndexOf('/') + 1);
							int znakowB = odpowiedz.IndexOf('/', odpowiedz.IndexOf('/') + 1) - moveB;
							string vat = odpowiedz.Substring(moveB, znakowB);
							anyLocked = true;
							Log("Towar zablokowany '" + product.Name + "' VAT " + vat, "PrintReceipt");
						}
					}
				}
				if (anyLocked)
				{
					string messageToShow = $"{receipt.NumerParagonu} ({receipt.NrZamowienia}) przerwano wydruk!";
					throw new Exception(messageToShow);
				}
				else {
					// The header count includes only positive-priced products, which are the same
					// ones sent as lines.
					result = lvThermal.LBTRSHDR((short)(products.FindAll(p => p.Price_brutto > 0).Count), 0, "", "", "");

					decimal productsValue = 0;
					decimal discounted = 0;
					int i = 1;
					// pozycje
					foreach (Product product in products)
					{
						if (product.Price_brutto > 0)
						{
							decimal productDiscountedValue = 0;
							short productIsDiscounted = 0;

							if (product.RebatePercentage > 0)
							{
								// Prices are in hundredths. Quantity 2 at 1000 (10.00) with a 10 %
								// rebate gives (2 × 10 / 100) × 10 = 2.00, so productsValue grows
								// by 18.00.
								productDiscountedValue = (((product.Quantity * (product.Price_brutto / 100)) / 100) * product.RebatePercentage);
								productIsDiscounted = 2;
							}

							// Amounts are sent with a dot as the decimal separator whatever the
							// culture. Quantity keeps up to six decimals, so 1.5 is sent as "1.5"
							// and 2 as "2". The counter i counts only the lines actually sent.
							result = lvThermal.LBTRSLN((short)i, productIsDiscounted, 0, product.Name,
								String.Format("{0:0.######}", product.Quantity).Replace(',', '.'),
								GetPTULetter(product.Tax_rate),
								String.Format("{0:0.00}", Math.Round(product.Price_brutto / 100, 2)).Replace(',', '.'),//Cena za SZTUKę
								String.Format("{0:0.00}", Math.Round((product.Price_brutto * product.Quantity) / 100, 2)).Replace(',', '.'),
								String.Format("{0:0.00}", product.RebatePercentage),
								""
							);

							if (result != 0)
							{
								throw new Exception("Błąd pozycji: LBTRSLN(" + product.Name + "," + product.Quantity.ToString("0.00").Replace(',', '.') + "," + GetPTULetter(product.Tax_rate) + "," + product.Price_brutto.ToString() + ") = " + result);
							}
							productsValue += (product.Quantity * (product.Price_brutto / 100));
							productsValue -= Math.Round(productDiscountedValue, 2);
							i++;
						}
						else
						{
							// Quantity 1 at -500 adds 5.00 to the discount.
							discounted += (product.Quantity * Math.Abs((product.Price_brutto / 100)));
						}
					}

					if (receipt.NIP != null)
					{
						if(UserSettings.CurrentSettings.Protocol.Equals("Novitus"))
                        {
							string wynikNip = Frame("100;1$z"+receipt.NIP+((char)13));
							if (wynikNip == null)
							{
								throw new Exception("Błąd NIP: " + receipt.NumerParagonu + "(" + receipt.NrZamowienia + ")");
							}
						}
                        else
                        {
							string wynikNip = Frame("1$N" + receipt.NIP+((char)13));
							if (wynikNip == null)
							{
								throw new Exception("Błąd NIP: " + receipt.NumerParagonu + "(" + receipt.NrZamowienia + ")");
							}
						}
							
					}

					// rabat
					if (discounted > 0 && discounted < productsValue)
					{
						// The discount is sent only when it is positive and below the line total,
						// yet it is always subtracted from the amount to pay.
						result = lvThermal.THLAddRab(3, 0, discounted.ToString("0.00").Replace(',', '.'), "");
						if (result != 0)
						{
							throw new Exception("Błąd rabatu: " + receipt.NumerParagonu + "(" + receipt.NrZamowienia + ") = " + result);
						}
					}

					decimal doZaplaty = productsValue - discounted;
					if (receipt.MetodaPlatnosci.Length > 16)
					{
						receipt.MetodaPlatnosci = receipt.MetodaPlatnosci.Substring(0, 16);
					}

					// The payment name is matched case-insensitively after being cut to 16
					// characters. A name containing "gotówka" pays as form 0, one containing
					// "karta" as form 1, and anything else as form 4, with its own name.
					if (receipt.MetodaPlatnosci.IndexOf("gotówka", 0, StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						lvThermal.THLAddFormPlat(0, "", doZaplaty.ToString("0.00").Replace(',', '.'));
					}
					else if (receipt.MetodaPlatnosci.IndexOf("karta", 0, StringComparison.CurrentCultureIgnoreCase) != -1)
					{
						lvThermal.THLAddFormPlat(1, "", doZaplaty.ToString("0.00").Replace(',', '.'));
					}
					else
					{
						lvThermal.THLAddFormPlat(4, receipt.MetodaPlatnosci, doZaplaty.ToString("0.00").Replace(',', '.'));
					}

					result = lvThermal.LBTRXEND1(1, 0, 0,
						GetFooter(receipt),										//#0123456789#1234567890#
						productsValue.ToString("0.00").Replace(',', '.'),		   //Kwota zaplacona
						"",
						"",
						UserSettings.CurrentSettings.NumerKasy,		     //numer kasy
						UserSettings.CurrentSettings.NazwaKasjera
					);

					if(result != 0)
						throw new Exception("Błąd zakończenia: " + receipt.NumerParagonu +" ("+ receipt.NrZamowienia + ") = " + result);

					// Reads the number between "#X" and the first '/'. A blank reply returns (0,
					// null) after the receipt has already been closed.
					string wynik = Frame("50#s");
					if (!String.IsNullOrWhiteSpace(wynik))
					{
						Functions.Logs(wynik);

						int move = (wynik.IndexOf("#X") + 2);
						int znakow = wynik.IndexOf(@"/") - move;
						string numerParagonu = wynik.Substring(move, znakow);

						return (1, numerParagonu);
					}

					return (0, null);

				}
			}
			catch(Exception ex)
			{
				Functions.Logs("Thermal->PrintReceipt: " + ex);
				// Cancels the open transaction before rethrowing; the finally block still closes
				// the port.
				lvThermal.LBTREXITCAN(0, "", "", "");
				throw;
			}
			finally
			{
				Disconnect();
			}
		}

		/// <summary>
		/// Maps a rate given as a number, a two-decimal number or a letter to a digit index, so
		/// "8.00" gives "1". An unknown rate such as "7" gives "".
		/// </summary>
		public string GetPTU(string tax_rate)
		{
			switch (tax_rate)
			{
				case "23":
				case "23.00":
				case "A":
					return "0";
				case "8.00":
				case "8":
				case "B":
					return "1";
				case "5.00":
				case "5":
				case "C":
					return "2";
				case "0.00":
				case "0":
				case "D":
					return "3";
				case "-1":
				case "-1.00":
				case "E":
					return "4";
				case "1.00":
				case "1":
				case "F":
					return "5";
				default:
					return "";
			}
		}
		/// <summary>
		/// Uses the same table as GetPTU but returns the letter, so "8" gives "B". The letter is
		/// sent as each line's tax code.
		/// </summary>
		public string GetPTULetter(string tax_rate)
		{
			switch (tax_rate)
			{
				case "23":
				case "23.00":
				case "A":
					return "A";
				case "8.00":
				case "8":
				case "B":
					return "B";
				case "5.00":
				case "5":
				case "C":
					return "C";
				case "0.00":
				case "0":
				case "D":
					return "D";
				case "-1":
				case "-1.00":
				case "E":
					return "E";
				case "1.00":
				case "1":
				case "F":
					return "F";
				default:
					return "";
			}
		}
	}
}
