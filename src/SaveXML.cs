/*
 * Reads and writes XML files with the System.Xml DOM: it copies a bundled Resources text asset to
 * disk, builds a new document from nodeData, parentNode and grandParentNode trees, and edits saved
 * files by removing elements whose attribute matches given values and then adding new ones. Both
 * edit methods load the file into an XmlDocument, pass it through stripOutDuplicateNodes (which
 * builds XPath queries quoted by toXPathLiteral) and write the result back. No state is kept
 * between calls. Each public method reports success as a bool and logs load or write errors
 * instead of throwing them. Output is indented UTF-8.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Xml;



// this will NOT be attached to an object! It is an independent class to handle saving XML files.
public class SaveXML 
{


    /// <summary>
    /// Loads Resources/XML/currFilePath as a TextAsset, parses it and writes it to
    /// saveInDirectory/fileName. The document is parsed and serialized again, so the written file
    /// is reformatted rather than copied byte for byte. Returns false if the asset is missing or
    /// cannot be parsed, or if the write fails.
    /// </summary>
    public bool saveCopyOfXML(string currFilePath, string saveInDirectory, string fileName)
    {
        bool didSucceed = false;

        // Resources.Load takes a path relative to a Resources folder, without the file extension.
        // If nothing is found it returns null, and the .text access inside the try then throws, so
        // the method returns false.
        TextAsset textAsset = (TextAsset)Resources.Load("XML/" + currFilePath);

        XmlDocument xmlDoc = new XmlDocument();

        try {
            xmlDoc.LoadXml(textAsset.text);

            Logger.Log("  in SaveXML, successfully used xmlDoc.LoadXml() to load Resources/XML/" + currFilePath);

            Logger.Log("  now saving in directory " + saveInDirectory + " with fileName " + fileName);

            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            // Passing false leaves the UTF-8 byte order mark out of the written file.
            xmlWriterSettings.Encoding = new System.Text.UTF8Encoding(false);
            xmlWriterSettings.Indent = true;

            // The using block disposes the writer, which flushes and closes the file before
            // success is recorded.
            using (XmlWriter xmlWriter = XmlWriter.Create(saveInDirectory + "/" + fileName, xmlWriterSettings))
            {
                 xmlDoc.Save(xmlWriter);
            }

            didSucceed = true;
        } catch {
            // Every exception raised in the try, from the parse or from the write, ends up here,
            // and the method returns false.
            Logger.Log("   in SaveXML, experienced error running xmlDoc.LoadXml()! ; loading from Resources/XML/" + currFilePath);

            didSucceed = false;
        }

        return didSucceed;
    }



    /// <summary>
    /// Writes a new file whose root element comes from rootData, followed by flat children, then
    /// two-level parentNode trees, then three-level grandParentNode trees, in that order. Tabs and
    /// newlines are added as explicit text nodes to lay out the file. An existing file at the path
    /// is overwritten. Only the write step is inside the try, so exceptions while building the tree
    /// are not caught here.
    /// </summary>
    public bool saveNewXML(string saveInDirectory, string fileName, nodeData rootData, List<nodeData> children, List<parentNode> nestedChildren = null, List<grandParentNode> nestedParentsAndChildren = null)
    {
        Logger.Log("running saveNewXML() in SaveXML" );
        bool didSucceed = false;


        XmlDocument xmlDoc = new XmlDocument();

        // The root is created by parsing a one-element string, so rootData.tagName must be a valid
        // XML name, and innerText becomes the root's leading content.
        xmlDoc.LoadXml("<" + rootData.tagName + ">"  + rootData.innerText + "</"  + rootData.tagName  +  ">");


        foreach (var nodeAttribute in rootData.attributes) {
           XmlAttribute xmlAttri = xmlDoc.CreateAttribute(nodeAttribute.Key);
           xmlAttri.Value = nodeAttribute.Value;
           xmlDoc.DocumentElement.Attributes.Append(xmlAttri);
        }

        xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateTextNode("\n\n"));



        if (children != null) {
            string lastTagName = "";
            for (int c = 0; c < children.Count; c++) {
                xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateTextNode("\t"));

                // CreateNode with "element" and an empty namespace URI makes a plain element named
                // tagName.
                XmlNode xmlNodeC = xmlDoc.CreateNode("element", children[c].tagName, "");
                // Setting InnerText replaces only the element's child nodes, so attributes added
                // afterwards are kept.
                xmlNodeC.InnerText = children[c].innerText;
                foreach (var nodeAttribute in children[c].attributes) {
                   XmlAttribute xmlAttri = xmlDoc.CreateAttribute(nodeAttribute.Key);
                   xmlAttri.Value = nodeAttribute.Value;
                   xmlNodeC.Attributes.Append(xmlAttri);
                }

                // A tag name that differs from the previous child adds an extra break. Example:
                // tags item, item, food give tab+item, tab+item, then tab, newline+tab, food, so
                // food starts a new block after a line holding only a tab.
                if (c > 0 && lastTagName != children[c].tagName) {
                    //add in an extra line to separate out different block types
                    xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateTextNode("\n\t"));
                }

                xmlDoc.DocumentElement.AppendChild(xmlNodeC);
                xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateTextNode("\n"));

                if (c == children.Count - 1) {
                    //if this is the last child that gets added, add in another line
                    xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateTextNode("\n"));
                }
                lastTagName = children[c].tagName;
            }
        }


        //wounds
        if (nestedChildren != null) {
            // Each parentNode becomes a tab-indented element whose own innerText comes first,
            // followed by its children, each on a new line indented by two tabs.
            for (int p = 0; p < nestedChildren.Count; p++) {
               xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateTextNode("\t"));

               XmlNode xmlNodeP = xmlDoc.CreateNode("element", nestedChildren[p].tagName, "");
               // InnerText must be set before the children are appended, because setting it later
               // would replace them.
               xmlNodeP.InnerText = nestedChildren[p].innerText;
               foreach (var parentAttribute in nestedChildren[p].attributes) {
                  XmlAttribute xmlAttriP = xmlDoc.CreateAttribute(parentAttribute.Key);
                  xmlAttriP.Value = parentAttribute.Value;
                  xmlNodeP.Attributes.Append(xmlAttriP);
               }


               for (int c = 0; c < nestedChildren[p].children.Count; c++) {
                  XmlNode xmlNodeC = xmlDoc.CreateNode("element", nestedChildren[p].children[c].tagName, "");
                  xmlNodeC.InnerText = nestedChildren[p].children[c].innerText;
                  foreach (var childAttribute in nestedChildren[p].children[c].attributes) {
                     XmlAttribute xmlAttriC = xmlDoc.CreateAttribute(childAttribute.Key);
                     xmlAttriC.Value = childAttribute.Value;
                     xmlNodeC.Attributes.Append(xmlAttriC);
                  }

                  xmlNodeP.AppendChild(xmlDoc.CreateTextNode("\n\t\t"));
                  xmlNodeP.AppendChild(xmlNodeC);
               }


               // This closing break puts the parent's end tag on its own line at one tab, and a
               // blank line follows each block.
               xmlNodeP.AppendChild(xmlDoc.CreateTextNode("\n\t"));
               xmlDoc.DocumentElement.AppendChild(xmlNodeP);
               xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateTextNode("\n\n"));


            }
        }

        //char_burned
        if (nestedParentsAndChildren != null) {

            // Same layout one level deeper: the grandparent sits at one tab, its children at two
            // tabs and their children at three tabs. Each level closes with a newline at its
            // parent's indent.
            for (int gp = 0; gp < nestedParentsAndChildren.Count; gp++) {
               xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateTextNode("\t"));

               XmlNode xmlNodeP = xmlDoc.CreateNode("element", nestedParentsAndChildren[gp].tagName, "");
               xmlNodeP.InnerText = nestedParentsAndChildren[gp].innerText;
               foreach (var parentAttribute in nestedParentsAndChildren[gp].attributes) {
                  XmlAttribute xmlAttriP = xmlDoc.CreateAttribute(parentAttribute.Key);
                  xmlAttriP.Value = parentAttribute.Value;
                  xmlNodeP.Attributes.Append(xmlAttriP);
               }

               for (int p = 0; p < nestedParentsAndChildren[gp].children.Count; p++) {
                  xmlNodeP.AppendChild(xmlDoc.CreateTextNode("\n\t\t"));

                  XmlNode xmlNodeC = xmlDoc.CreateNode("element", nestedParentsAndChildren[gp].children[p].tagName, "");
                  xmlNodeC.InnerText = nestedParentsAndChildren[gp].children[p].innerText;
                  foreach (var childAttribute in nestedParentsAndChildren[gp].children[p].attributes) {
                     XmlAttribute xmlAttriC = xmlDoc.CreateAttribute(childAttribute.Key);
                     xmlAttriC.Value = childAttribute.Value;
                     xmlNodeC.Attributes.Append(xmlAttriC);
                  }


                  for (int c = 0; c < nestedParentsAndChildren[gp].children[p].children.Count; c++) {
                     xmlNodeC.AppendChild(xmlDoc.CreateTextNode("\n\t\t\t"));

                     XmlNode xmlNodeGC = xmlDoc.CreateNode("element", nestedParentsAndChildren[gp].children[p].children[c].tagName, "");
                     xmlNodeGC.InnerText = nestedParentsAndChildren[gp].children[p].children[c].innerText;
                     foreach (var grandchildAttribute in nestedParentsAndChildren[gp].children[p].children[c].attributes) {
                        XmlAttribute xmlAttriGc = xmlDoc.CreateAttribute(grandchildAttribute.Key);
                        xmlAttriGc.Value = grandchildAttribute.Value;
                        xmlNodeGC.Attributes.Append(xmlAttriGc);
                     }
                     
                     xmlNodeC.AppendChild(xmlNodeGC);
                  }
                  
                  xmlNodeC.AppendChild(xmlDoc.CreateTextNode("\n\t\t"));

                  xmlNodeP.AppendChild(xmlNodeC);
               }

               xmlNodeP.AppendChild(xmlDoc.CreateTextNode("\n\t"));
               xmlDoc.DocumentElement.AppendChild(xmlNodeP);
               xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateTextNode("\n\n"));
         

            }

        }



        


        try {
            //remove any forbidden chars in file name
            fileName = Util.stripForbiddenFilenameCharacters(fileName); 

            Logger.Log("  saving new XML in directory " + saveInDirectory + " with fileName " + fileName);

            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Encoding = new System.Text.UTF8Encoding(false);
            xmlWriterSettings.Indent = true;

            // Directory and name are joined with no separator, so saveInDirectory must already end
            // with one. Only fileName has been stripped; the directory is used unchanged.
            using (XmlWriter xmlWriter = XmlWriter.Create(saveInDirectory + fileName, xmlWriterSettings))
            {
                 xmlDoc.Save(xmlWriter);
            }
            didSucceed = true;
            
        } catch {
            Logger.Log("   in SaveXML, experienced error saving with saveNewXML()!");
            didSucceed = false;
        }

        return didSucceed;
        
    }


    //quotes a value so it can be used as a literal inside an XPath expression
    private static string toXPathLiteral(string value)
    {
        // A null value becomes the empty literal, which matches only attributes whose value is
        // empty.
        if (value == null) {
            return "''";
        }
        // XPath 1.0 string literals have no escape for quotes. A value without apostrophes is
        // therefore wrapped in apostrophes; otherwise it is wrapped in double quotes if it
        // contains none.
        if (!value.Contains("'")) {
            return "'" + value + "'";
        }
        if (!value.Contains("\"")) {
            return "\"" + value + "\"";
        }
        // When both quote kinds are present, the value is split at each apostrophe and rebuilt
        // with concat. Example: It's "x" becomes concat('It',"'",'s "x"').
        return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }


    /// <summary>
    /// Removes every element named nodeName, at any depth below the root, whose
    /// stripNodesThatMatchAttribute attribute equals one of the given values, and returns the same
    /// document. Only the values are quoted; the element and attribute names go into the XPath as
    /// given, so they must be valid names. An empty value list leaves the document unchanged.
    /// </summary>
    private XmlDocument stripOutDuplicateNodes(XmlDocument xmlDoc, string nodeName, List<string> attrValuesOnNodesToStripOut, string stripNodesThatMatchAttribute)
    {


        XmlNode rootNode = xmlDoc.DocumentElement;
        for (int n = 0; n < attrValuesOnNodesToStripOut.Count; n++) {
            // Example: nodeName item, attribute name and value loot_1 give //item[@name='loot_1'].
            string xPath = "//" + nodeName + "[@" + stripNodesThatMatchAttribute + "=" + toXPathLiteral(attrValuesOnNodesToStripOut[n]) + "]";

            Logger.Log("   finding node(s) with an xPath of " + xPath);

            XmlNodeList nodeList = rootNode.SelectNodes(xPath);
            if (nodeList != null) {
                Logger.Log("   found " + nodeList.Count.ToString() + " node(s) with " + stripNodesThatMatchAttribute + " attribute(s) equal to " + Util.concatenateStringList(attrValuesOnNodesToStripOut, ",", false) + "--now removing from XML document");

                // Matches are removed from last to first, each detached from its own parent, so
                // removing one match does not shift the positions of those not yet removed.
                for (int p = nodeList.Count - 1; p >= 0; p--) {
                    nodeList[p].ParentNode.RemoveChild(nodeList[p]);
                }

            } else {
                Logger.Log("   nodeList is null!");
            }
        }

        return xmlDoc;
    }




    /// <summary>
    /// Loads an existing file and removes the nameOfNodesToStrip elements that the incoming data
    /// would duplicate. It then inserts children under the root, and each nestedChildren entry's
    /// children under the first element with that entry's tag, and saves. Returns true only when
    /// both the load and the save succeed; a failed load writes nothing.
    /// </summary>
    public bool addToExistingXML(  string saveInDirectory, string fileName, List<nodeData> children, 
                                   List<parentNode> nestedChildren, string stripNodesThatMatchAttribute, string nameOfNodesToStrip, 
                                   bool addToStart) {

        //this is used for like "add stock to shop, add hurt node to character",
        // where we just need one bit of data added to an existing file
        Logger.Log("running addToExistingXML() in SaveXML" );

        bool loadedOrigDoc = false;
        bool didAddXML = false;


        XmlDocument xmlDoc = new XmlDocument();


        try {

            StreamReader loadStream;

            // The read path joins directory and name with no separator, so saveInDirectory must
            // already end with one for this path to resolve.
            loadStream = new StreamReader(saveInDirectory + fileName);
            xmlDoc.LoadXml(loadStream.ReadToEnd());
            loadStream.Close();

            Logger.Log("  in SaveXML, successfully used xmlDoc.LoadXml() to load " + saveInDirectory + fileName);
            loadedOrigDoc = true;
                

        } catch {
            Logger.Log("   in SaveXML, experienced error running xmlDoc.LoadXml(), loading " + saveInDirectory + fileName);
        }


        if (loadedOrigDoc) {

            //build list of vals to delete
            List<string> valsToDelete = new List<string>();

            //first gather attrs from a strings/nodes list
            if (children != null) {
                for (int c = 0; c < children.Count; c++) {
                    string tempAttrVal;
                    // TryGetValue leaves tempAttrVal null when the attribute is absent, so
                    // children without it add nothing to the delete list.
                    children[c].attributes.TryGetValue(stripNodesThatMatchAttribute, out tempAttrVal);

                    if (tempAttrVal != null) {
                        valsToDelete.Add(tempAttrVal);
                    }
                }
            }

            //then those from the parentNode and child "chars_burned, etc."
            if (nestedChildren != null) {
                for (int p = 0; p < nestedChildren.Count; p++) {
                    // For nested data only the inner children's attribute values are gathered; the
                    // parent entries themselves are not stripped here.
                    for (int c = 0; c < nestedChildren[p].children.Count; c++) {
                        string tempAttrVal;
                        nestedChildren[p].children[c].attributes.TryGetValue(stripNodesThatMatchAttribute, out tempAttrVal);

                        if (tempAttrVal != null) {
                            valsToDelete.Add(tempAttrVal);
                        }
                    }
                }
            }


            //removes any dupe nodes in xml (e.g. <_items
            xmlDoc = stripOutDuplicateNodes(xmlDoc, nameOfNodesToStrip, valsToDelete, stripNodesThatMatchAttribute);


            //add child nodes if they exist
            if (children != null) {
               Logger.Log("  adding child nodes to root directory");

               // With addToStart each child is prepended in turn, so the list ends up reversed at
               // the front: children a, b give b, a, followed by the old content.
               for (int c = 0; c < children.Count; c++) {
                    XmlNode xmlNodeC = xmlDoc.CreateNode("element", children[c].tagName, "");
                    xmlNodeC.InnerText = children[c].innerText;
                    foreach (var nodeAttribute in children[c].attributes) {
                       XmlAttribute xmlAttri = xmlDoc.CreateAttribute(nodeAttribute.Key);
                       xmlAttri.Value = nodeAttribute.Value;
                       xmlNodeC.Attributes.Append(xmlAttri);
                    }

                    if (!addToStart) {
                        xmlDoc.DocumentElement.AppendChild(xmlNodeC);
                    } else {
                        //add to front -- e.g. for shop.xml, since we want to place
                        //the new items at the front of the list of stock
                        xmlDoc.DocumentElement.PrependChild(xmlNodeC);
                    }
               }


            }

            //add nested (char_burned or char_wounded) children if they exist 
            if (nestedChildren != null) {
               for (int p = 0; p < nestedChildren.Count; p++) {

                  // GetElementsByTagName searches the whole document, so a match nested at any
                  // depth counts, and only the first one is used.
                  XmlNodeList nodeToAppendTo = xmlDoc.GetElementsByTagName(nestedChildren[p].tagName);
                  Logger.Log("     adding child nodes within " + nestedChildren[p].tagName + " node" );

                   if (nodeToAppendTo.Count == 0) {
                        Logger.Log("     Oops, could not find node with tag name " + nestedChildren[p].tagName + "; creating now!" );

                        // When no such element exists, an empty one is prepended to the root so
                        // that the children have somewhere to go.
                        XmlNode newNodeStub = xmlDoc.CreateNode("element", nestedChildren[p].tagName, "");

                        xmlDoc.DocumentElement.PrependChild(newNodeStub);
                        nodeToAppendTo = xmlDoc.GetElementsByTagName(nestedChildren[p].tagName);
                   }



                   if (nodeToAppendTo != null) {

                       if (nodeToAppendTo.Count > 0) {
                            
                            Logger.Log("     found node with tag name " + nestedChildren[p].tagName + "!" );

                            XmlNode xmlNodeP = nodeToAppendTo[0];

                           for (int c = 0; c < nestedChildren[p].children.Count; c++) {
                              XmlNode xmlNodeC = xmlDoc.CreateNode("element", nestedChildren[p].children[c].tagName, "");
                              xmlNodeC.InnerText = nestedChildren[p].children[c].innerText;
                              foreach (var childAttribute in nestedChildren[p].children[c].attributes) {
                                 XmlAttribute xmlAttriC = xmlDoc.CreateAttribute(childAttribute.Key);
                                 xmlAttriC.Value = childAttribute.Value;
                                 xmlNodeC.Attributes.Append(xmlAttriC);
                              }

                              if (!addToStart) {
                                  xmlNodeP.AppendChild(xmlNodeC);
                              } else {
                                  // Prepending here also reverses the order of the added children.
                                  xmlNodeP.PrependChild(xmlNodeC);
                              }

                           }

                           // xmlNodeP is already in the document, so AppendChild moves it: the
                           // target element ends up as the last child of the root, wherever it was
                           // found.
                           xmlDoc.DocumentElement.AppendChild(xmlNodeP);
                       } else {
                            Logger.Log("     ERROR: could not find node with tag name " + nestedChildren[p].tagName);
                       }
                       

                   } else {

                        Logger.Log("     ERROR: could not find node with tag name " + nestedChildren[p].tagName);

                   }
                 
               }

            }

            try {

               Logger.Log("  saving updated XML in directory " + saveInDirectory + " with fileName " + fileName);

               XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
               xmlWriterSettings.Encoding = new System.Text.UTF8Encoding(false);
               xmlWriterSettings.Indent = true;


               // Saving overwrites the file that was read, so the removals and additions replace
               // its old content.
               using (XmlWriter xmlWriter = XmlWriter.Create(saveInDirectory + "/" + fileName, xmlWriterSettings))
               {
                    xmlDoc.Save(xmlWriter);
               }

               didAddXML = true;
                
            } catch {
               Logger.Log("   in SaveXML, experienced error saving with saveNewXML()!");
            }
        }



        return didAddXML;
        
    }









    /// <summary>
    /// Loads the file, removes every nameOfNodesToStrip element whose stripNodesThatMatchAttribute
    /// attribute equals attributeValue, and writes the file back. The file is rewritten even when
    /// nothing matched, so true means the load and save succeeded, not that a node was removed.
    /// </summary>
    public bool removeFromExistingXML(  string saveInDirectory, string fileName, string stripNodesThatMatchAttribute, string attributeValue,
                                        string nameOfNodesToStrip) {

        //this is used for like "remove stock from shop, remove hurt node from character",
        // where we just need one bit of data removed to an existing file
        Logger.Log("running removeFromExistingXML() in SaveXML" );
        bool loadedOrigDoc = false;
        bool didRemoveXML = false;


        XmlDocument xmlDoc = new XmlDocument();


        try {

            StreamReader loadStream;

            loadStream = new StreamReader(saveInDirectory + fileName);
            xmlDoc.LoadXml(loadStream.ReadToEnd());
            loadStream.Close();

            Logger.Log("  in SaveXML, successfully used xmlDoc.LoadXml() to load " + saveInDirectory + fileName);
            loadedOrigDoc = true;
                

        } catch {
            Logger.Log("   in SaveXML, experienced error running xmlDoc.LoadXml(), loading " + saveInDirectory + fileName);
        }



        if (loadedOrigDoc) {
            //removes any dupe nodes in xml (e.g. <_items[@name='loot_1']>
            xmlDoc = stripOutDuplicateNodes(xmlDoc, nameOfNodesToStrip, new List<string> { attributeValue }, stripNodesThatMatchAttribute);


            try {

                Logger.Log("  saving updated XML in directory " + saveInDirectory + " with fileName " + fileName);

                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Encoding = new System.Text.UTF8Encoding(false);
                xmlWriterSettings.Indent = true;

                using (XmlWriter xmlWriter = XmlWriter.Create(saveInDirectory + "/" + fileName, xmlWriterSettings))
                {
                    xmlDoc.Save(xmlWriter);
                }

                didRemoveXML = true;

            } catch {
                Logger.Log("   in SaveXML, experienced error saving with saveNewXML()!");
            }
        }


        return didRemoveXML;
        
    }














}
