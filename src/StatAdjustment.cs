/*
 * Holds one stat change for a class or species: an amount to add and a factor to multiply, both
 * set by the constructor.
 */
using UnityEngine;

public class StatAdjustment {
    public string classOrSpecies = "";
    public string statName = "";
    public int addValue;
    public float multiplyValue = 1.0f;

    public StatAdjustment (string newClassOrSpecies, string newStatName, int newValue, float newMultiplier) {
        classOrSpecies = newClassOrSpecies;
        statName = newStatName;
        addValue = newValue;
        multiplyValue = newMultiplier;
    }
}
