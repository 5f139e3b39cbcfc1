/*
 * Stores every translation in the translationItem array and answers lookups by key and language
 * code through GetString. SaveToCSV writes the array to a CSV file under the project's Resources
 * folder. LoadFromCSV rebuilds the array from that file, with MyReader turning each parsed row
 * into a Translation. Column order in both directions must match the order of the Translation
 * fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class Localization : MonoBehaviour
{

	[System.Serializable]
	public class Translation{
        public string trKey;
        //Column names MUST match language codes
		public string enTranslation;
		public string deTranslation;
		public string esTranslation;
		public string ptTranslation;
		public string itTranslation;
		public string frTranslation;
		public string ruTranslation;
		public string plTranslation;
		public string jpTranslation;
		public string cnTranslation;
		public string tcnTranslation;
		public string rsTranslation;
		public string krTranslation;
	}

	//This array will be populated with your sheet data on LoadFromCSV(), and can save it back to CSV with SaveToCSV()
	public Translation[] translationItem;

	//Holds temporary values from LoadFromCSV()
	List<Translation> _tmpTranslationList;

	// Get Translation function - Parameters - Language and Local Text Key => Outpus > Language Value
	public string GetString(string _gameLanguage, string _localizationKey){
		// Unknown keys and unknown language codes both return this empty string.
		string returnString = "";

		// The scan does not stop at a match, so with duplicate keys the last row wins.
		for(int i = 0; i < translationItem.Length; i++){
			if(translationItem[i].trKey == _localizationKey){
				switch (_gameLanguage){
					case "en":
						returnString = translationItem[i].enTranslation;
					break;
					case "de":
						returnString = translationItem[i].deTranslation;
					break;
					case "es":
						returnString =  translationItem[i].esTranslation;
					break;
					case "pt":
						returnString =  translationItem[i].ptTranslation;
					break;
					case "it":
						returnString =  translationItem[i].itTranslation;
					break;
					case "fr":
						returnString =  translationItem[i].frTranslation;
					break;
					case "ru":
						returnString =  translationItem[i].ruTranslation;
					break;
					case "pl":
						returnString =  translationItem[i].plTranslation;
					break;
					case "jp":
						returnString =  translationItem[i].jpTranslation;
					break;
					case "cn":
						returnString =  translationItem[i].cnTranslation;
					break;
					case "tcn":
						returnString =  translationItem[i].tcnTranslation;
					break;
					case "rs":
						returnString =  translationItem[i].rsTranslation;
					break;
					case "kr":
						returnString =  translationItem[i].krTranslation;
					break;
				}
			}
		}

		return returnString;
	}

	public void SaveToCSV(){ //Save to CSV
		string csvText = "";

		//Write Column headers MUST match Translation class and language set list
		csvText = "Key, English, German, Spanish, Portugese, Italian, French, Russian, Polish, Japanese, Chinese, Traditional Chinese, Serbian, Korean \n";

		//Write data
		for (int i = 0; i < translationItem.Length; i++){//CSV is comma separated "" is needed around the string variables, but we also need to escape those "" too.
			csvText += QuoteCSV(translationItem[i].trKey) + "," +
			QuoteCSV(translationItem[i].enTranslation) + "," +
			QuoteCSV(translationItem[i].deTranslation) + "," +
			QuoteCSV(translationItem[i].esTranslation) + "," +
			QuoteCSV(translationItem[i].ptTranslation) + "," +
			QuoteCSV(translationItem[i].itTranslation) + "," +
			QuoteCSV(translationItem[i].frTranslation) + "," +
			QuoteCSV(translationItem[i].ruTranslation) + "," +
			QuoteCSV(translationItem[i].plTranslation) + "," +
			QuoteCSV(translationItem[i].jpTranslation) + "," +
			QuoteCSV(translationItem[i].cnTranslation) + "," +
			QuoteCSV(translationItem[i].tcnTranslation) + "," +
			QuoteCSV(translationItem[i].rsTranslation) + "," +
			QuoteCSV(translationItem[i].krTranslation) + "\n";
		}

		// Overwrites the whole file in UTF-8; in the editor, Application.dataPath points into the
		// project's Assets folder.
		File.WriteAllText(Application.dataPath +"/Resources/maddojo_localization.csv", csvText, Encoding.UTF8);
	}

	/// <summary>
	/// Wraps one field in double quotes and writes each quote inside it twice, so a comma or a quote
	/// in a key or translation comes back whole from LoadFromCSV.
	/// </summary>
	static string QuoteCSV(string _field){
		return "\"" + _field.Replace("\"", "\"\"") + "\"";
	}

	public void LoadFromCSV() { //Load from CSV
		_tmpTranslationList = new List<Translation>();

		// Passes MyReader to CSVReader as the callback for each line read, the header line
		// included.
		CSVReader.LoadFromFile (Application.dataPath +"/Resources/maddojo_localization.csv", new CSVReader.ReadLineDelegate (MyReader));

		//Ignore first row, column names, so remove it, can make it optional.
		_tmpTranslationList.RemoveAt(0);

		translationItem = _tmpTranslationList.ToArray();
	}

	/// <summary>
	/// Each line must have at least fourteen fields, or the indexing throws; line_index is not
	/// used.
	/// </summary>
	void MyReader(int line_index, List<string> line){
		Translation mtrObj = new Translation (); //tmp object
		//CSV column match class
		mtrObj.trKey = line[0];
		mtrObj.enTranslation = line[1];
		mtrObj.deTranslation = line[2];
		mtrObj.esTranslation = line[3];
		mtrObj.ptTranslation = line[4];
		mtrObj.itTranslation = line[5];
		mtrObj.frTranslation = line[6];
		mtrObj.ruTranslation = line[7];
		mtrObj.plTranslation = line[8];
		mtrObj.jpTranslation = line[9];
		mtrObj.cnTranslation = line[10];
		mtrObj.tcnTranslation = line[11];
		mtrObj.rsTranslation = line[12];
		mtrObj.krTranslation = line[13];

		_tmpTranslationList.Add(mtrObj);
	}

}
