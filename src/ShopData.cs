using System.Collections.Generic;
using UnityEngine;
using System;


public class ShopData
{


    public string name = "";

    //Where do the items of the store come from in terms of quality?
    public int itemQuality = 2;
    //How many stars above or below the quality can the inventory have? 0 for not at all, 5 for anything
    public int qualityVariance = 2;
    //wondering if this should be handled by lib_dynamic instead of here

    //what percent multiplier should the store cost, 100 means normal price
    public int costPercent = 100;

    //what percent multiplier should the store sell for, 50 means half price
    public int baseSalePricePercent = 50;

    //either these 3 vars or sale_percent / food_cost_percent
    public string costPercentStr = "";
    public string salePricePercentStr ="";

    //what percent multiplier should food cost
    public int foodCostPercent = 300;
    public string foodCostPercentStr = "";

    /// <summary>
    /// Re-reads the "-VAL:" string settings into their int fields. A result of zero or less keeps
    /// the previous value.
    /// </summary>
    public void refreshPrices() {

        //constants is only read in once, at load; but if some values
        //are read in as a "stat value", they need to be refreshed periodically
        //so the class funcs do that here

        if (costPercentStr.Contains("-VAL:")) {
            int newVal = Util.getIntFromString(costPercentStr);
            if (newVal > 0) {
                costPercent = newVal;
            }
        }

        if (salePricePercentStr.Contains("-VAL:")) {
            int newVal = Util.getIntFromString(salePricePercentStr);
            if (newVal > 0) {
                baseSalePricePercent = newVal;
            }
        }

        if (foodCostPercentStr.Contains("-VAL:")) {
            int newVal = Util.getIntFromString(foodCostPercentStr);
            if (newVal > 0) {
                foodCostPercent = newVal;
            }
        }
    }


    public List<Stock> stock = new List<Stock>();



    /// <summary>
    /// Counts stock entries whose category is exactly equal. The comparison is case-sensitive, and
    /// no match gives 0.
    /// </summary>
    public int countStocks(string category) {


        int count = 0;
        for (int i = 0; i < stock.Count; i++) {
            if (stock[i].category == category) {
                count++;
            }
        }

        return count;

    }

    /// <summary>
    /// An index out of range gives an empty string.
    /// </summary>
    public string getPickNumAsString(int num) {

        string toReturn = "";
        if (num >= 0 && num < stock.Count) {



            // A range is shown only when min is at least 0 and max is above 0. Otherwise only max
            // is printed; for example, min -1 and max 3 gives "3".
            if (stock[num].numToPick.min > -1 && stock[num].numToPick.max > 0) {

                //uses the IntRng type's own formatting
                toReturn = stock[num].numToPick.ToString();

            } else {
                toReturn = "" + stock[num].numToPick.max;
            }


        }

        return toReturn;
    }



}



public class Stock
{
    public string category = "";
    public intRng numToPick = new intRng(0,0);
    public List<string> itemNames = new List<string>();
    
    //which material type of itemname do we want to use
    public string materials;
    
    //chances of each being picked (ex. 100,50 would mean item 2 has 50% the chance of item 1)
    public int chance;

}
