/*
 * Stores questions (Pergunta), each matched by its Guid, and the user's answers to them. Every
 * method runs inside the inherited locker lock, so calls on one instance do not overlap. Saving
 * never overwrites a stored Resposta; only RespoderPergunta writes the answer. Failures are mostly
 * swallowed and surface as null, 0 or nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EscolaSabatina.Android
{
    public class PerguntaDatabase : GenericDatabase<Pergunta>
    {
        public PerguntaDatabase(Context context) : base(context)
        {
        }

        /// <summary>
        /// Returns the first question with this Guid. Returns null both when none matches and when
        /// the query throws, so callers cannot tell the two apart.
        /// </summary>
        public Pergunta Get(string guid)
        {
            lock (locker)
            {
                try
                {
                    return database.Table<Pergunta>().FirstOrDefault(x => x.Guid == guid);

                }
                catch (Exception ex)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Upsert keyed on Guid. On update, the stored ID and Resposta are copied onto the incoming
        /// item first, so refreshed question data keeps the row and the user's existing answer.
        /// Returns the item's ID after the write. Returns 0 if anything throws, because the
        /// exception is discarded.
        /// </summary>
        public int SaveItem(Pergunta item)
        {
            lock (locker)
            {
                try
                {
                    if (database.Table<Pergunta>().Any(x => x.Guid == item.Guid))
                    {
                        var perg = database.Table<Pergunta>().First(x => x.Guid == item.Guid);
                        item.ID = perg.ID;
                        item.Resposta = perg.Resposta;
                        database.Update(item);
                        return item.ID;
                    }
                    else
                    {
                        database.Insert(item);
                        return item.ID;
                    }
                }
                catch (Exception e)
                {
                }

                return 0;
            }
        }

        /// <summary>
        /// Same per-item upsert as SaveItem, held under one lock for the whole list. A failing item
        /// is logged under DB_ERRO and skipped, and the loop goes on with the rest.
        /// </summary>
        public void SaveItens(List<Pergunta> itens)
        {
            lock (locker)
            {
                foreach (var item in itens)
                {
                    try
                    {
                        if (database.Table<Pergunta>().Any(x => x.Guid == item.Guid))
                        {
                            var perg = database.Table<Pergunta>().First(x => x.Guid == item.Guid);
                            item.ID = perg.ID;
                            item.Resposta = perg.Resposta;
                            database.Update(item);
                        }
                        else
                        {
                            database.Insert(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("DB_ERRO", ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Gets all questions whose GuidLicaoDia equals the given guid. Gives an empty list when
        /// none match, but null if the query throws.
        /// </summary>
        public List<Pergunta> GetToLicao(string guid)
        {
            lock (locker)
            {
                try
                {
                    return database.Table<Pergunta>().Where(x => x.GuidLicaoDia == guid).ToList();

                }
                catch (Exception ex)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Sets the answer on the question with this primary-key ID and leaves its other fields as
        /// stored. An unknown ID or an exception changes nothing and is not reported.
        /// </summary>
        public void RespoderPergunta(string text, int id)
        {
            lock (locker)
            {
                try
                {
                    if (database.Table<Pergunta>().Any(x => x.ID == id))
                    {
                        var perg = database.Table<Pergunta>().First(x => x.ID == id);
                        perg.Resposta = text;
                        database.Update(perg);
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }
    }
}
