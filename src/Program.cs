/*
 * Converts a 16-colour palette text file into RGB1555 assembler words. Main checks the arguments
 * and the colour count, then reads sixteen space-separated RGB lines starting at the fourth line.
 * It packs each line with colourToRGB1555 and writes the results as hex .dw entries.
 */
using System;
using System.IO;

namespace objConv
{
    class Program
    {
        public static void Main(string[] args)
        {
            int colourCount = 0;
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: convpal16.exe <palfile> <outfile>\n");
                System.Environment.Exit(0);
            }
            
            if (!File.Exists(args[0]))
            {
                Console.WriteLine("Invalid input file. Ensure PSP7 format.\n");
                System.Environment.Exit(0);
            }

            string[] infile = File.ReadAllLines(args[0]);
            // Requires three header lines plus 16 colour lines, and a count of exactly 16 on the
            // third line.
            if (infile.Length < 19 || !int.TryParse(infile[2], out colourCount) || colourCount != 16)
            {
                Console.WriteLine("Invalid input file. Ensure PSP7 format. {0}\n", colourCount);
                System.Environment.Exit(0);
            }

            using (StreamWriter outFile = new StreamWriter(args[1]))
            {
                outFile.Write("; 4 bit palette (RGB1555)\r\n\t.dw ");
          
                for (int j = 0; j < 16; j++)
                {
                    outFile.Write("$" + colourToRGB1555(Convert.ToInt32(infile[3 + j].Split(' ')[0]),
                                Convert.ToInt32(infile[3 + j].Split(' ')[1]),
                                Convert.ToInt32(infile[3 + j].Split(' ')[2])).ToString("X4"));

                    // After the eighth value a new .dw line starts; other values are followed by a
                    // comma, and the last by nothing.
                    if (((j + 1) % 8 == 0 && j != 0) && (j + 1) != 16)
                    {
                        outFile.Write("\r\n\t.dw ");
                    }
                    else if ((j + 1) != 16)
                    {
                        outFile.Write(",");
                    }
                }
            }
        }

        private static int colourToRGB1555(int r, int g, int b)
        {
            // Rounds 0-255 to 0-31: 255 gives 8032/255 = 31, and 128 gives 4095/255 = 16.
            int newR = (r * 31 + 127) / 255;
            int newG = (g * 31 + 127) / 255;
            int newB = (b * 31 + 127) / 255;
            int highB = 1 << 15; // Should always be high.
            // Sets bit 15, then puts red, green and blue in five bits each; white packs to FFFF.
            return highB | (newR << 10) | (newG << 5) | newB;
        }
    }
}
