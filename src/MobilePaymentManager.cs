/*
 * Shared store logic for mobile payment managers, generic over the platform's transaction type.
 * ValidateStoreTiers gathers product ids from the store tiers and asks the subclass for prices. It
 * then rewrites or drops tiers based on the reply, logs metrics, and returns a yield instruction
 * that ends once the reply has been handled. CompleteTransactionRoutine posts a finished purchase
 * to the server for validation, trying up to three times. Depending on the returned status it
 * measures, finishes or keeps the transaction, then reports success or failure. Subclasses supply
 * price lookup, finishing and measurement through the abstract methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Promises;
using UnityEngine;
using Prime31;

public abstract class MobilePaymentManager<TTransaction> : PaymentManager
{
    //====================================================
    // Fields
    //====================================================
    protected string m_ProductId;

    //====================================================
    // Protected functions
    //====================================================
    protected abstract void RequestPrices(List<string> _ProductIDs, Action<Dictionary<string, Product>> _Prices);
    /// <summary>
    /// Called here only for server status 1 or -100; any other status leaves the transaction
    /// unfinished.
    /// </summary>
    protected abstract void FinishTransaction(TTransaction _Transaction);
    /// <summary>
    /// Receives the server's real_amount with the currency fixed to USD. It is called only on
    /// status 1 when the reply holds a non-null real_amount.
    /// </summary>
    protected abstract void MeasureTransaction(TTransaction _Transaction, double _RealAmount, string _ItemCurrency);

    //====================================================
    // Life circle
    //====================================================
    protected MobilePaymentManager() : base()
    {}

    protected override CustomYieldInstruction ValidateStoreTiers(StoreData _StoreData)
    {
        var productIDs = new List<string>();
        if(_StoreData.StoreTiers != null)
        {
            foreach(var tiers in _StoreData.StoreTiers.Values)
            {
                foreach(var tier in tiers)
                {
                    // Tiers flagged ForceAltStore are left out of the store query.
                    if(!tier.ForceAltStore)
                    {
                        productIDs.Add(tier.ItemID);
                    }
                }
            }
        }

        // With nothing to query, this returns null instead of a wait, and the tiers are left
        // untouched.
        if(productIDs.Count == 0)
        {
            return null;
        }

        MetricsManager.LogMetric(MetricsEventType.TIERS_VERIFY, new Dictionary<string, object>{
            {"product_ids", productIDs.toJson()}
        });
        Print.Log("Request items from store: " + string.Join(",", productIDs.ToArray()));
        var completeRequest = false;
    
        // The callback may arrive later. completeRequest is set at its end, so the WaitUntil below
        // finishes only after the tiers have been rewritten.
        RequestPrices(productIDs, delegate(Dictionary<string, Product> _Prices) {
            foreach(var tiers in _StoreData.StoreTiers.Values)
            {
                // Loops over a copy because tiers are removed from the live list inside the loop.
                foreach(var tier in new List<StoreTier>(tiers))
                {
                    // Once the store answers, ForceAltStore tiers are removed from StoreTiers
                    // whether or not prices came back.
                    if(tier.ForceAltStore)
                    {
                        tiers.Remove(tier);
                        continue;
                    }
                
                    if(tier.ForceAltStore || !productIDs.Contains(tier.ItemID)) 
                        continue;
                
                    // A tier the store returned takes its localised price text, numeric price and
                    // currency. A requested tier missing from the reply is dropped, and all tiers
                    // are dropped when _Prices is null. For example, if A and B are requested and
                    // only A comes back, B's tier is removed.
                    if(_Prices != null && _Prices.ContainsKey(tier.ItemID))
                    {
                        tier.Price = _Prices[tier.ItemID].LocalizedPrice;
                        tier.LocalCost = _Prices[tier.ItemID].Price;
                        tier.CurrencyCode = _Prices[tier.ItemID].Currency;
                                
                    }
                    else
                    {
                        tiers.Remove(tier);
                    }
                }
            }
            // Logs each returned product with its id, price and currency, keyed by product id. An
            // empty or null reply logs TIERS_VERIFY_ERROR instead.
            if(_Prices != null && _Prices.Count > 0)
            {
                var metricsData = new Dictionary<string, object>();
                foreach(var item in _Prices)
                {
                    var itemData = new Dictionary<string, string>{
                        {"ID", item.Value.ID},
                        {"Price", item.Value.Price.ToString()},
                        {"Currency", item.Value.Currency},
                    };
                    metricsData.Add(item.Key, itemData);
                }
                MetricsManager.LogMetric(MetricsEventType.TIERS_VERIFIED, new Dictionary<string, object>{
                    {"count", metricsData.Count.ToString()},
                    {"prices", metricsData}
                });
            }
            else
            {
                MetricsManager.LogMetric(MetricsEventType.TIERS_VERIFY_ERROR, new Dictionary<string, object>{
                    {"text", "ERROR_ITEMS_NOT_FOUND"}
                });
            }
            completeRequest = true; 
        });
        return new WaitUntil(() => {
            return completeRequest;
        });
    }

    protected IEnumerator CompleteTransactionRoutine(TTransaction _Transaction, string _TransactionId, string _ProductId, 
        string _Request, WWWForm _PostData, string _ItemPromise, Dictionary<string, object> _Metrics, Action<string> _Success, Action<string> _Fail)
    {
        // When the caller passes _Metrics and _PostData they are filled in place, so the ids and
        // the promise field also end up in the caller's objects.
        if(_Metrics == null)
        {
            _Metrics = new Dictionary<string, object>();
        }
        _Metrics["tier_id"] = _ProductId;
        _Metrics["transaction_id"] = _TransactionId;
        MetricsManager.LogMetric(MetricsEventType.BUY_SUCCESS, _Metrics);
    
        MetricsManager.LogMetric(MetricsEventType.TRANS_VALIDATE_REQUEST, _Metrics);
    
        if(_PostData == null)
        {
            _PostData = new WWWForm();
        }

        // Sends _ItemPromise to the server along with any fields the caller added.
        _PostData.AddField("promise", _ItemPromise);
    
        Dictionary<string, object> response = null;

        var numTries = 0;
        var allErrorStr = new List<string>();
        // numTries++ < 3 allows the tries 0, 1 and 2. The loop stops early once a response
        // dictionary has been parsed.
        while(response == null && numTries++ < 3)
        {
            Print.Log(string.Format("Try connect to {0} ...", AppConfig.AUTOMATION_DOMAIN_NAME));
            var request = (HttpManager.Request) null;
            // A random rand value is joined with '&', so _Request must already carry a query
            // string.
            yield return HttpManager.POSTCoroutine("Complete transaction", _Request + "&rand=" + Mathf.FloorToInt(UnityEngine.Random.value * 1000), _PostData, e => request = e);

            if(request.IsDone && string.IsNullOrEmpty(request.Error))
            {
                Print.Log(string.Format("Success connect to {0}", AppConfig.AUTOMATION_DOMAIN_NAME));
                try
                {
                    // A body that fails to parse or is not a JSON object leaves response null,
                    // which counts as a failed try.
                    response = MiniJSON.Deserialize(request.Text) as Dictionary<string, object>;
                }
                catch(Exception ex)
                {
                    Print.LogError("parse response exception: " + ex.Message);
                }
                if(response == null)
                {
                    var errorStr = string.Format("Bad response from {0}: {1}", AppConfig.AUTOMATION_DOMAIN_NAME, request.Text + string.Empty);
                    allErrorStr.Add(errorStr);
                    Print.LogError(errorStr);
                    // Waits one second before the next attempt.
                    yield return new WaitForSeconds(1f);
                }
            }
            else
            {
                var errorStr = string.Format("Failed connect to {0}: {1}", AppConfig.AUTOMATION_DOMAIN_NAME, request.Error + string.Empty);
                allErrorStr.Add(errorStr);
                Print.LogError(errorStr);
                yield return new WaitForSeconds(1f);
            }
        
        }
    
        if(response == null)
        {
            // After the last failed try, every collected error is joined into the metric, an alert
            // shows the support email, and _Fail receives the product id. The transaction is not
            // finished.
            _Metrics["text"] = string.Join("\n", allErrorStr.ToArray());
            MetricsManager.LogMetric(MetricsEventType.TRANS_VALIDATE_ERROR, _Metrics);
            NativeDialogController.ShowAlert(Language.Get("ERROR"), Language.Format("STORE_CANT_COMPLETE_TRANSACTION", RemoteConfig.SupportEmail), "Ok");

            if(_Fail != null)
            {
                _Fail(_ProductId);
            }
        }
        else
        {
            // A missing or non-integer status is logged and stays 0, which falls through to the
            // validation-error branch.
            var status = (long)0;
            try
            {
                status = (long)response["status"];
            }
            catch(Exception ex)
            {
                Print.LogError("Parse response exception: " + ex.Message);
            }
            if(status == 1)
            {
                MetricsManager.LogMetric(MetricsEventType.TRANS_VALIDATED, _Metrics);
                // real_amount is parsed from its string form with the invariant culture. If
                // parsing fails it is logged and amount stays 0.
                if(response.ContainsKey("real_amount") && response["real_amount"] != null)
                {
                    double amount;
                    if(!double.TryParse(response["real_amount"].ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out amount))
                    {
                        Print.LogError("Cannot parse real_amount to double");
                    }
                    MeasureTransaction(_Transaction, amount, "USD");
                }
                 
                // The stored item promise is deleted before the store transaction is finished.
                DeleteItemPromise(_ProductId);
                FinishTransaction(_Transaction);
            
                if(_Success != null)
                {
                    _Success(_ProductId);
                }
            }
            else if(status == -100)
            {
                // Status -100 finishes and clears the transaction as a success would and still
                // logs TRANS_VALIDATED, but it reports through _Fail.
                var text = string.Format("Payment: Error, but received cmd to force flush transaction ({0})", _TransactionId);
                _Metrics["text"] = text;
                Print.Log(text);
                MetricsManager.LogMetric(MetricsEventType.TRANS_VALIDATED, _Metrics);

                DeleteItemPromise(_ProductId);
                FinishTransaction(_Transaction);

                if(_Fail != null)
                { 
                    _Fail(_ProductId);
                }   
            }
            else
            {
                // Any other status keeps the transaction and its promise and reports a failure.
                var text = string.Format("Payment: Transaction validation error ({0})", _TransactionId);
                _Metrics["text"] = text;
                Print.LogError(text);
                MetricsManager.LogMetric(MetricsEventType.TRANS_VALIDATE_ERROR, _Metrics);
            
                if(_Fail != null)
                {
                    _Fail(_ProductId);
                }
            }
        }

        // Clears the in-progress product id only when it matches this product, so a different
        // stored id is kept.
        if(_ProductId == m_ProductId) 
        {
            m_ProductId = string.Empty;
        }
    }

//====================================================
    // Additional subtypes
    //====================================================
    protected interface ITransaction
    {
        void OnPurchase(double _RealAmount, string _ItemCurrency);
    }
}
