/*
 * Loads a text table from Resources, splits it into rows on carriage returns and cells on '|', and
 * finds a row by the value in a chosen column.
 */
using UnityEngine;

public class CSVLoader
{
    public static string[][] ReadCSV(string path)
    {
        TextAsset binAsset =  Resources.Load(path, typeof(TextAsset)) as TextAsset;
        return ReadFromTextAsset(binAsset);
    }

    public static ResourceRequest ReadCSVAsync(string path)
    {
        return Resources.LoadAsync(path, typeof(TextAsset));
    }

    public static string[][] ReadFromTextAsset(TextAsset textAsset)
    {
        string[] lines = textAsset.text.Split('\r');
        string[][] mCSVString = new string[lines.Length - 1][];        
        for (int i = 1; i < lines.Length - 1; i++)
        {
            mCSVString[i] = lines[i].Split('|');
        }
        return mCSVString;
    }

    public static string[] GetDataById(int id, int tableIndex, string[][] dataArray)
    {
        for (int i = 1; i < dataArray.Length; i++) 
        {
            // Splitting on '\r' leaves each CRLF line starting with '\n', so a row whose id cell
            // holds 42 reads as "\n42", and the search key carries the same prefix.
            string findID = string.Format("\n{0}", id);            
            if (dataArray[i][tableIndex] == findID) 
            {
                return dataArray[i];
            }        
        }
        throw new System.Exception("CAN NOT FIND TARGET ID : " + id);    
    }
}
