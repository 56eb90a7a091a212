using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;

namespace MS.RecordPlaybackFramework.RpfNativeCollector
{
    /// <summary>
    /// List of AdvancedFilter objects
    /// </summary>
    [Serializable]
    internal class AdvancedFilterCollection : RpfCollection
    {
        #region Public Methods
        
        /// <summary>
        /// Get a specific filter in a given index
        /// </summary>
        internal AdvancedFilter this[int index]
        {
            get
            {
                return (AdvancedFilter) GetAt(index);
            }
        }

        /// <summary>
        /// Get all filters
        /// </summary>
        internal AdvancedFilterCollection ActualFilters
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Copy the entire collection to a given array
        /// </summary>
        /// <param name="array">array to copy the collection to</param>
        /// <param name="index">Starting point for copying the collection</param>
        internal void CopyTo(AdvancedFilter[] array, int index)
        {
            ((ICollection) this).CopyTo(array, index);
        }

        #endregion // public methods

        #region C'tor
        
        /// <summary>
        /// Default c'tor
        /// </summary>
        internal AdvancedFilterCollection()
        {
        }
       
        /// <summary>
        /// c'tor that allows specifying initial capacity
        /// </summary>
        /// <param name="capacity"></param>
        internal AdvancedFilterCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        ///  copy c'tor
        /// </summary>
        /// <param name="actualFilters">collection to copy from</param>
        internal AdvancedFilterCollection(AdvancedFilterCollection actualFilters) : base(actualFilters)
        {
        }
        #endregion C'tor
        
        #region Private Methods     

        /// <summary>
        /// Applies the advanced filtering on the given collection of RPF steps
        /// </summary>
        /// <param name="recordedSteps">RPF Steps to apply the filtering on</param>
        /// <returns>Filtered collection of RPF steps</returns>
        internal RpfRecordedStepCollection ApplyAdvancedFilters(RpfRecordedStepCollection recordedSteps)
        {
            RpfRecordedStepCollection filtered = null;
            if (null != recordedSteps)
            {
                RpfRecordedStepCollection samplesToFilter = new RpfRecordedStepCollection(recordedSteps);
                RpfRecordedStepCollection ret = null;
                foreach (AdvancedFilter filter in this)
                {
                    // If the current filter is disabled then continue to the next filter
                    if (!filter.IsEnabled) continue;                    

                    // For unary filters, each step is filtered separately.
                    // For binary filters, the last step already kept in the result is paired with the current step
                    // and the pair is replaced by the result of the filter, so the output of one pair can take part
                    // in the next pair.
                    
                    // Initialize the resulting list of samples.
                    if (filtered != null)
                    {
                        samplesToFilter = filtered;
                    }
                    filtered = new RpfRecordedStepCollection();
                    foreach (RecordedStep recordedStep in samplesToFilter)
                    {
                        // Apply either unary or binary filter according to the filter type
                        if (filter.FilterType == AdvancedFilterTypes.Unary)
                        {
                            ret = FilterRecordedStep(new RpfRecordedStepCollection(recordedStep), filter);
                        }
                        else if (filter.FilterType == AdvancedFilterTypes.Binary)
                        {
                            if (filtered.Count > 0)
                            {
                                ret = FilterRecordedStep(new RpfRecordedStepCollection(filtered[filtered.Count - 1], recordedStep), filter);
                                filtered.RemoveAt(filtered.Count - 1);
                            }
                            else
                            {
                                filtered.Add(recordedStep);
                            }
                        }
                        if (ret != null)
                        {
                            foreach (RecordedStep item in ret)
                            {
                                if (null != item)
                                {
                                    filtered.Add(item);
                                }
                            }
                            ret = null;
                        }
                    }//foreach (RecordedStep recordedStep in samplesToFilter)
                }// foreach (AdvancedFilter filter in this)
            } // if filtering should be done --> if (null != recordedSteps)
            return (filtered == null) ? recordedSteps : filtered;
        }

        /// <summary>
        /// Applies the given filter on the given sample
        /// </summary>
        /// <param name="originalRecordedSteps">Steps to apply filter to</param>
        /// <param name="filter">the filter</param>
        /// <returns>If the filtering query returns true, replaces the sample with results of the output query</returns>
        private static RpfRecordedStepCollection FilterRecordedStep(RpfRecordedStepCollection originalRecordedSteps, AdvancedFilter filter)
        {
            if (!ProcessFilteringQuery(originalRecordedSteps, filter.FilteringQuery))
            {
                // Filtering query returned FALSE so the filter is not applied
                return originalRecordedSteps;
            }

            return ProcessOutputQuery(originalRecordedSteps, filter.OutputQuery);
        }

        /// <summary>
        /// Returns true if all the conditions in the filtering query hold
        /// </summary>
        /// <param name="originalRecordedSteps">RPF steps on which to apply the filtering query</param>
        /// <param name="filteringQueryString">The string of the filtering query</param>
        /// <returns>true if all the conditions in the filtering query holds for the given RPF steps</returns>
        private static bool ProcessFilteringQuery(RpfRecordedStepCollection originalRecordedSteps, string filteringQueryString)
        {
            string []filteringQuery = filteringQueryString.Split(new char[1]{'&'});
            
            foreach(string filteringClause in filteringQuery)
            {
                string []clause = filteringClause.Split(new char[1]{'='});
                if (clause.Length != 2)
                {
                    throw new InvalidAdvancedFilterException("Invalid clause in filtering query : " + filteringClause);
                }

                string leftHandTerm = clause[0];
                string rightHandTerm = clause[1];
                RelationCondition relationCondition;
                if (leftHandTerm[leftHandTerm.Length-1] == '!')
                {
                   leftHandTerm =  leftHandTerm.Substring(0, leftHandTerm.Length - 1);
                   relationCondition = RelationCondition.NotEqual;
                }
                else if (leftHandTerm[leftHandTerm.Length-1] == '<')
                {
                   leftHandTerm =  leftHandTerm.Substring(0, leftHandTerm.Length - 1);
                   relationCondition = RelationCondition.RightContains;
                }
                else if (rightHandTerm.Length > 0 && rightHandTerm[0] == '>')
                {
                   rightHandTerm =  rightHandTerm.Substring(1, rightHandTerm.Length - 1);
                   relationCondition = RelationCondition.LeftContains;
                }                    
                else
                {
                    relationCondition = RelationCondition.Equal;
                }

                if (rightHandTerm.Length < 2)
                {
                    throw new InvalidAdvancedFilterException("Invalid clause in filtering query - the right hand expression should have length greater than 1: " + filteringClause);
                }

                // Get the data of the Left Hand term
                string leftHandTermData;
                string rightHandTermData;
                try
                {
                    leftHandTermData = ConstructExpressionTerm(originalRecordedSteps, leftHandTerm)._expressionTermData;
                    rightHandTermData = ConstructExpressionTerm(originalRecordedSteps, rightHandTerm)._expressionTermData;
                }
                catch (InvalidTermDepthException)
                {
                    return false;
                }

                // If for both terms the value is null
                if (leftHandTermData == null && rightHandTermData == null)
                {
                    if(relationCondition == RelationCondition.NotEqual)
                    {
                        return false;
                    }
                    
                    // Do not process the next check since both are null
                    continue;     
                }

                if (leftHandTermData == null && rightHandTermData != null ||
                   (leftHandTermData != null && rightHandTermData == null))
                {
                    if(relationCondition == RelationCondition.NotEqual)
                    {
                        // The terms differ, continue to the next clause
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }

                switch(relationCondition)
                {
                case RelationCondition.Equal:
                    // Make the comparison case insensitive
                    if (leftHandTermData != null && leftHandTermData.ToLower(CultureInfo.CurrentCulture) != rightHandTermData.ToLower(CultureInfo.CurrentCulture))
                    {
                        // Two terms which should equal actually don't so we do not apply filter.
                        return false;
                    }
                    break;
                case RelationCondition.NotEqual:
                    // Make the comparison case insensitive
                    if (leftHandTermData != null && leftHandTermData.ToLower(CultureInfo.CurrentCulture) == rightHandTermData.ToLower(CultureInfo.CurrentCulture))
                    {
                        // Two terms which should not equal actually are equal so we do not apply filter.
                        return false;
                    }
                    break;
                case RelationCondition.LeftContains:
                    // Make the comparison case insensitive
                    if (leftHandTermData != null && -1 == leftHandTermData.ToLower(CultureInfo.CurrentCulture).IndexOf(rightHandTermData.ToLower(CultureInfo.CurrentCulture), StringComparison.CurrentCulture))
                    {
                        // Left term should contain Right term
                        return false;
                    }
                    break;
                case RelationCondition.RightContains:
                    // Make the comparison case insensitive
                    if (rightHandTermData != null && -1 == rightHandTermData.ToLower(CultureInfo.CurrentCulture).IndexOf(leftHandTermData.ToLower(CultureInfo.CurrentCulture), StringComparison.CurrentCulture))
                    {
                        // Right term should contain Left term
                        return false;
                    }
                    break;
                }

            } // foreach(string filteringClause in filteringQuery)
                 
            // All the clauses hold for this sample
            return true;
        }

        /// <summary>
        /// Construct an RPF steps collection according to the output query given
        /// </summary>
        /// <param name="originalRecordedSteps">RPF steps to apply the output query on</param>
        /// <param name="outputQueryString">the output query string</param>
        /// <returns>constructed steps with values given as right hand expressions in the output query</returns>
        private static RpfRecordedStepCollection ProcessOutputQuery(RpfRecordedStepCollection originalRecordedSteps, string outputQueryString)
        {
            if (null == outputQueryString)
            {
                // In case the output query is null then it means that the entire sample should be deleted. So, we return null.
                return null;
            }

            RecordedStep recordedStepA = null;
            RecordedStep recordedStepB = null;
            RecordedStep recordedStepOriginal = new RecordedStep(null,
                                                    null,
                                                    new Extensions.Point(),
                                                    System.DateTime.Now);

            // Construct temporary recorded steps A and B
            string []outputQuery = outputQueryString.Split(new char[1]{'&'});
                
            foreach(string outputClause in outputQuery)
            {
                string []clause = outputClause.Split(new char[1]{'='});
                if (clause.Length != 2)
                {
                    throw new InvalidAdvancedFilterException("Invalid clause in output query : " + outputClause);
                }

                string leftHandTerm = clause[0];
                string rightHandTerm = clause[1];
                if (rightHandTerm.Length < 2)
                {
                    throw new InvalidAdvancedFilterException("Invalid clause in output query - the right hand expression should have length greater than 1: " + outputClause);
                }

                // Get the output recored step along with the output recorded step field from the left had term
                string []outputStepAndField = leftHandTerm.Split(new char[1]{'.'});
                if (outputStepAndField.Length != 2)
                {
                    throw new InvalidAdvancedFilterException("Term should have two elements in an output query clause.  More info: " + leftHandTerm);
                }
                TermStepName outputStepName;
                try
                {
                    outputStepName = (TermStepName)Enum.Parse(typeof(TermStepName), outputStepAndField[0]);
                }
                catch (ArgumentException e)
                {
                    throw new InvalidAdvancedFilterException("Invalid step name (Should be either STEP_A or STEP_B) : " + outputStepAndField[0], e);
                }
                RecordedStepFields fieldToOutput;
                try
                {
                    fieldToOutput = (RecordedStepFields)Enum.Parse(typeof(RecordedStepFields), outputStepAndField[1]);

                }
                catch (ArgumentException e)
                {
                    throw new InvalidAdvancedFilterException("Invalid Recorded Step Field \"" + outputStepAndField[1] + "\" in term " + leftHandTerm , e);
                }

                
                // Build the data in the right hand term as a concatenation of terms separated by '+'.
                // Each term is either a constant string or a recorded step and a specified field.
                // When the whole right hand term is a single full recorded step, the step is just copied.
                // Otherwise the terms are concatenated into the requested field of the output step.
    
                string []rightHandTerms = rightHandTerm.Split(new char[1]{'+'});
                ExpressionTerm[] terms = new ExpressionTerm[rightHandTerms.Length];
                int count = 0;
                foreach (string term in rightHandTerms)
                {
                    try
                    {
                        terms[count++] = ConstructExpressionTerm(originalRecordedSteps, term);
                    }
                    catch (InvalidTermDepthException e)
                    {
                        throw new InvalidTermDepthException(e.Message + "\r\n For output query: " + outputQueryString);
                    }
                }
                if (terms.Length == 1 && terms[0]._recordedStep != null && terms[0]._recordedStepField == RecordedStepFields.All)
                {
                    // The right hand expression string has length 1 - this happens when this is a full recorded step (consisting of three 
                    // elements - than we just clone it then)
                    if(null != recordedStepOriginal)
                    {
                        recordedStepOriginal.Dispose();
                        recordedStepOriginal = null;
                    }
                    recordedStepOriginal = new RecordedStep(terms[0]._recordedStep);
                    if (outputStepName == TermStepName.STEP_A)
                    {
                        recordedStepA = new RecordedStep(recordedStepOriginal);
                    }
                    else if (outputStepName == TermStepName.STEP_B)
                    {
                        recordedStepB = new RecordedStep(recordedStepOriginal);
                    }
                    else 
                    {
                        throw new InvalidAdvancedFilterException("Invalid term step name specified in the term string : " + outputStepName);
                    }
                }
                else
                {
                    // This is where we have to construct the new string
                    bool firstTerm = true;
                    foreach (ExpressionTerm term in terms)
                    {
                        string termData = term._expressionTermData;
                        // add the data handling according to field type 
                        IRpfElementInfo partialMsaaElement;
                        if (recordedStepOriginal.MsaaElements.Count > 0)
                            partialMsaaElement = recordedStepOriginal.MsaaElements[0];
                        else
                            partialMsaaElement = new VoidElementInfo();
                        switch (fieldToOutput)
                        {
                            case RecordedStepFields.ElementName:
                            {
                                partialMsaaElement.Name = firstTerm ? termData : partialMsaaElement.Name + termData;
                                break;
                            }                    
                            case RecordedStepFields.ElementType:
                            {
                                partialMsaaElement.Type = firstTerm ? termData : partialMsaaElement.Type + termData;
                                break;
                            }                            
                            case RecordedStepFields.ElementClass:
                            {
                                partialMsaaElement.ClassName = firstTerm ? termData : partialMsaaElement.ClassName + termData;
                                break;
                            }
                            case RecordedStepFields.ElementAdditionalInfo:
                            {
                                partialMsaaElement.AdditionalInfo = firstTerm ? termData : partialMsaaElement.AdditionalInfo + termData;
                                break;
                            }                    
                            case RecordedStepFields.ElementBoundingRectangle:
                            {
                                break;
                            }
                            case RecordedStepFields.ElementValue:
                            {
                                partialMsaaElement.Value = firstTerm ? termData : partialMsaaElement.Value + termData;
                                break;
                            }
                            case RecordedStepFields.ElementQueryId:
                            {
                                partialMsaaElement.QueryId = firstTerm ? termData : partialMsaaElement.QueryId + termData;
                                break;
                            }
                            case RecordedStepFields.ActionName:
                            {
                                recordedStepOriginal.ActionName = firstTerm ? termData : recordedStepOriginal.ActionName + termData;
                                break;
                            }
                            case RecordedStepFields.Coordinates:
                            {
                                break;
                            }
                            case RecordedStepFields.KeyModifiers:
                            {
                                recordedStepOriginal.KeyModifiers = firstTerm ? termData : recordedStepOriginal.KeyModifiers + termData;
                                break;
                            }
                            case RecordedStepFields.Time:
                            {
                                recordedStepOriginal.Time = firstTerm ? termData : recordedStepOriginal.Time + termData;
                                break;
                            }
                        }
                        firstTerm = false;
                    }
                    if (outputStepName == TermStepName.STEP_A)
                    {
                        if(null != recordedStepA)
                        {
                            recordedStepA.Dispose();
                        }
                        recordedStepA = new RecordedStep(recordedStepOriginal);
                    }
                    else if (outputStepName == TermStepName.STEP_B)
                    {
                        if(null != recordedStepB)
                        {
                            recordedStepB.Dispose();
                        }
                        recordedStepB = new RecordedStep(recordedStepOriginal);
                    }
                    else 
                    {
                        throw new InvalidAdvancedFilterException("Invalid term step name specified in the term string : " + outputStepName);
                    }
                }

            } // foreach(string outputClause in outputQuery)  

            // Construct the result samples
            if (null != recordedStepA && null == recordedStepB)
            {
                return new RpfRecordedStepCollection(recordedStepA);
            }
            else if (null == recordedStepA && null != recordedStepB)
            {
                return new RpfRecordedStepCollection(recordedStepB);
            }
            else
            {
                return new RpfRecordedStepCollection(recordedStepA, recordedStepB);
            }
        } // private static RpfRecordedStepCollection ProcessOutputQuery(RpfRecordedStepCollection originalRecordedSteps, string outputQueryString)
        
        /// <summary>
        /// Contructs an expression term string
        /// </summary>
        /// <param name="originalRecordedSteps">RPF Step on which the filtering or output query is given</param>
        /// <param name="termString">The term string</param>
        /// <returns></returns>
        private static ExpressionTerm ConstructExpressionTerm(RpfRecordedStepCollection originalRecordedSteps, string termString)
        {
            // Handle non-member terms (constant strings)
            if (termString[0] == '"' && termString[termString.Length - 1] == '"')
            {
                return new ExpressionTerm(null, (RecordedStepFields)0, termString.Substring(1,termString.Length - 2));
            }

            // Handle member terms
            string []constituents = termString.Split(new char[1]{'.'});

            if (constituents.Length < 2)
            {
                throw new InvalidAdvancedFilterException("Term should have more than one element in an filtering query clause : " + termString);
            }

            TermStepName recordedStepToInspect;
            try
            {
                recordedStepToInspect = (TermStepName)Enum.Parse(typeof(TermStepName), constituents[0]);
            }
            catch (ArgumentException e)
            {
                throw new InvalidAdvancedFilterException("Invalid step name (Should be either STEP_A or STEP_B) : " + constituents[0], e);
            }

            RecordedStep originalRecordedStep;
            if (recordedStepToInspect == TermStepName.STEP_A)
            {
                originalRecordedStep = new RecordedStep((RecordedStep)originalRecordedSteps[0]);
            }
            else if (recordedStepToInspect == TermStepName.STEP_B)
            {
                originalRecordedStep = new RecordedStep((RecordedStep)originalRecordedSteps[1]); 
            }
            else
                throw new InvalidAdvancedFilterException("Invalid term step name specified in the term string : " + recordedStepToInspect);

            // Consider the Parent strings between the step name and the field
            // For example, constituents.Length == 2 is STEP_A.ActionName
            if (constituents.Length > 2)
            {
                for (int i = 1; i < constituents.Length - 1; ++i)
                {
                    if (constituents[i] != "Parent")
                    {
                        throw new InvalidAdvancedFilterException("Term element can not be " + constituents[i] + " : " + termString);
                    }
                    if (originalRecordedStep.MsaaElements.Count > 0)
                    {
                        originalRecordedStep.MsaaElements.RemoveAt(0);
                    }
                    else
                    {
                        throw new InvalidTermDepthException("Term contains too many \".Parent\" elements : " + termString);
                    }
                }
            }

            RecordedStepFields recordedStepMember;
            try
            {
                recordedStepMember = (RecordedStepFields)Enum.Parse(typeof(RecordedStepFields), constituents[constituents.Length - 1]);
            }
            catch (ArgumentException e)
            {
                throw new InvalidAdvancedFilterException("Invalid Recorded Step Field \"" + constituents[constituents.Length - 1] + "\" in term " + termString , e);
            }


            string data = null;
            IRpfElementInfo msaaMember;
            if (originalRecordedStep.MsaaElements.Count > 0)
                msaaMember = originalRecordedStep.MsaaElements[0];
            else
                msaaMember = new VoidElementInfo();
            switch (recordedStepMember)
            {
                case RecordedStepFields.ElementName:
                {
                    data = msaaMember.Name;
                    break;
                }                    
                case RecordedStepFields.ElementType:
                {
                    data = msaaMember.Type;
                    break;
                }                            
                case RecordedStepFields.ElementClass:
                {
                    data = msaaMember.ClassName;
                    break;
                }
                case RecordedStepFields.ElementAdditionalInfo:
                {
                    data = msaaMember.AdditionalInfo;
                    break;
                }                    
                case RecordedStepFields.ElementBoundingRectangle:
                {
                    data = msaaMember.BoundingRectangle.ToString(CultureInfo.InvariantCulture);;
                    break;
                }
                case RecordedStepFields.ElementValue:
                {
                    data = msaaMember.Value;
                    break;
                }
                case RecordedStepFields.ElementQueryId:
                {
                    data = msaaMember.QueryId;
                    break;
                }
                case RecordedStepFields.ActionName:
                {
                    data = originalRecordedStep.ActionName;
                    break;
                }
                case RecordedStepFields.Coordinates:
                {
                    data = originalRecordedStep.Coordinates.ToString(CultureInfo.InvariantCulture);
                    break;
                }
                case RecordedStepFields.KeyModifiers:
                {
                    data = originalRecordedStep.KeyModifiers;
                    break;
                }
                case RecordedStepFields.Time:
                {
                    data = originalRecordedStep.Time;
                    break;
                }
                case RecordedStepFields.HWND:
                {
                    data = msaaMember.Hwnd.ToString();
                    break;
                }
            }
            return new ExpressionTerm(originalRecordedStep, recordedStepMember, data);
        }

        /// <summary>
        /// Used to verify that the database of filters entered by the user is valid
        /// </summary>
        internal void VerifyAdvancedFilterCollectionValid()
        {
            foreach (AdvancedFilter filter in this)
            {
                if (filter.FilteringQuery == null)
                    throw new InvalidAdvancedFilterException("Filter can't have empty filtering query\r\n\r\n" + filter.FilterName);

                filter.FilteringQuery = filter.FilteringQuery.TrimEnd(new char[3]{'&', '\r', '\n'});

                if (filter.OutputQuery != null)
                {
                    filter.OutputQuery = filter.OutputQuery.TrimEnd(new char[3]{'&', '\r', '\n'});
                    if (filter.OutputQuery.Length == 0)
                    {
                        filter.OutputQuery = null;
                    }
                }
                    
                bool stepAInFilteringQuery = filter.FilteringQuery.Contains(TermStepName.STEP_A.ToString());
                bool stepBInFilteringQuery = filter.FilteringQuery.Contains(TermStepName.STEP_B.ToString());
                
                if (filter.OutputQuery != null)
                {
                    stepAInFilteringQuery = stepAInFilteringQuery || filter.OutputQuery.Contains(TermStepName.STEP_A.ToString());
                    stepBInFilteringQuery = stepBInFilteringQuery || filter.OutputQuery.Contains(TermStepName.STEP_B.ToString());
                }

                if (stepAInFilteringQuery == true && stepBInFilteringQuery == false)
                {
                    filter.FilterType = AdvancedFilterTypes.Unary;
                }
                else if (stepAInFilteringQuery == true && stepBInFilteringQuery == true)
                {
                    filter.FilterType = AdvancedFilterTypes.Binary;
                }
                else if (stepAInFilteringQuery == false && stepBInFilteringQuery == true)
                {
                    throw new InvalidAdvancedFilterException("Unary filter can't has just STEP_B\r\n\r\n" + filter.FilterName + "\r\n\r\n" + filter.FilteringQuery);
                }

                // Process filtering and output queries and check that they are valid

                string filteringQueryString = filter.FilteringQuery;
                string outputQueryString = filter.OutputQuery;

                if (filteringQueryString != null)
                {
                    filteringQueryString = filteringQueryString.Replace(".Parent", "");
                }
                if (outputQueryString != null)
                {
                    outputQueryString = outputQueryString.Replace(".Parent", "");
                }

                //
                // Check that the filtering and output queries are valid - that is that the terms name valid steps and fields
                RecordedStep origin = new RecordedStep(null,
                        null,
                        new Extensions.Point(),
                        System.DateTime.Now);
                RpfRecordedStepCollection validSteps = new RpfRecordedStepCollection(origin, origin);

                try
                {
                    // Each clause on its own: a clause that doesn't match ends the query before the clauses after it
                    foreach (string filteringClause in filteringQueryString.Split(new char[1]{'&'}))
                    {
                        ProcessFilteringQuery(validSteps, filteringClause);
                    }
                }
                catch (InvalidAdvancedFilterException e)
                {
                    throw new InvalidAdvancedFilterException("Error in filtering query in filter " + filter.FilterName + "\r\n" + e.Message);
                }

                try
                {
                    ProcessOutputQuery(validSteps, outputQueryString);
                }
                catch (InvalidAdvancedFilterException e)
                {
                    throw new InvalidAdvancedFilterException("Error in output query in filter " + filter.FilterName + "\r\n" + e.Message);
                }
            }
        }

        /// <summary>
        /// Write the database of advanced filters to a file
        /// </summary>
        internal void WriteToFile(string fileName)
        {
            XmlTextWriter myXmlWrite = new XmlTextWriter (fileName, null);
            try
            {
                myXmlWrite.Formatting = Formatting.Indented;
                myXmlWrite.WriteComment ("Advanced Filters");
                myXmlWrite.WriteStartElement ("Root");
            
                foreach (AdvancedFilter filter in this)
                {
                    // Create an enclosing tag for the filter
                    myXmlWrite.WriteStartElement(filter.FilterName);
                    myXmlWrite.WriteAttributeString("FilteringQuery", filter.FilteringQuery);
                    myXmlWrite.WriteAttributeString("OutputQuery", filter.OutputQuery);
                    myXmlWrite.WriteAttributeString("FilterType", filter.FilterType.ToString());
                    myXmlWrite.WriteAttributeString("IsEnabled", filter.IsEnabled.ToString());
                    myXmlWrite.WriteAttributeString("Group", filter.GroupName);
                    myXmlWrite.WriteAttributeString("ElementType", filter.ElementType);
                    myXmlWrite.WriteEndElement();
                }
                myXmlWrite.WriteEndElement();
                myXmlWrite.Flush();
            }
            finally
            {
                myXmlWrite.Close();
            }
        }

        /// <summary>
        /// Read database of advanced fiters from a file
        /// </summary>
        /// <param name="fileName">name of file to read from</param>
        internal static AdvancedFilterCollection ReadFromFile(string fileName)
        {
            AdvancedFilterCollection ret = new AdvancedFilterCollection();
            XmlTextReader myXmlReader = new XmlTextReader (fileName);
            myXmlReader.XmlResolver = null;
            
            try
            {
                if(!File.Exists(fileName))
                {
                    throw new FileNotFoundException("Can not load advanced filters - file not found");
                }

                bool isEnabled = false;
                string filterName = null;
                string filteringQuery = null;
                string outputQuery = null;
                string groupName = null;
                string elementTypeToApplyFilterOn = null;
                AdvancedFilterTypes filterType = AdvancedFilterTypes.Unary;
                AdvancedFilter advFilter = null;

                while(myXmlReader.Read())
                { 
                    if (myXmlReader.NodeType == XmlNodeType.Element)
                    {
                        if (myXmlReader.HasAttributes)
                        {
                            filterName = myXmlReader.Name;
                            while (myXmlReader.MoveToNextAttribute()) // Read the attributes.
                            {
                                switch (myXmlReader.Name)
                                {
                                    case "FilteringQuery":
                                    {
                                        filteringQuery = myXmlReader.Value;
                                        break;
                                    }
                                    case "OutputQuery":
                                    {
                                        outputQuery = myXmlReader.Value;
                                        break;
                                    }
                                    case "FilterType":
                                    {
                                        filterType = myXmlReader.Value == "Binary" ? AdvancedFilterTypes.Binary : AdvancedFilterTypes.Unary;
                                        break;
                                    }
                                    case "IsEnabled":
                                    {
                                        isEnabled = myXmlReader.Value == "True" ? true : false;
                                        break;
                                    }
                                    case "Group":
                                    {
                                        groupName = myXmlReader.Value;
                                        break;
                                    }
                                    case "ElementType":
                                    {
                                        elementTypeToApplyFilterOn = myXmlReader.Value;
                                        break;
                                    }
                                }
                            }
                            advFilter = new AdvancedFilter(filterName, filteringQuery, outputQuery, filterType);
                            advFilter.IsEnabled = isEnabled;
                            advFilter.GroupName = groupName;
                            advFilter.ElementType = elementTypeToApplyFilterOn;
                            ret.Add(advFilter);
                        }
                    }
                }
            }
            finally
            {
                myXmlReader.Close();
            }
            
            return ret;
        }
        #endregion // Private Methods

        #region constituent structs

        private class ExpressionTerm
        {
            internal RecordedStep _recordedStep;
            internal RecordedStepFields _recordedStepField;
            internal string _expressionTermData;
            internal ExpressionTerm(RecordedStep recordedStep, RecordedStepFields recordedStepField, string expressionTermData)
            {
                _recordedStep = recordedStep;
                _recordedStepField = recordedStepField;
                _expressionTermData = expressionTermData;
            }            
        }
        #endregion // constituent structs
    }
}
