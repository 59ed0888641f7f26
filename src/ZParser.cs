using System.Collections;
using System.Globalization;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class ZParser:MonoBehaviour
{
    private const int NUMSPECLINE = 200;
    private const int NUMMAXPARAMETER = 50;
    private int incommentblock;

    float tmpfval;

    public Doit doit = new Doit();

    //
    // キーワードが複数の値しか取らない場合の辞書。
    //

    System.Collections.Hashtable m_definedWords = new System.Collections.Hashtable();

    void initWords()
    {
        m_definedWords["wait"] = "yes, no";
        m_definedWords["switch"] = "on, off";
    }

    private void Awake()
    {
        initialize();
    }

    public void initialize()
    {
        initWords();

        doit.parameter = new Parameter[NUMMAXPARAMETER];
        for(int i = 0; i < NUMSPECLINE; i++)
        {
            doittmpl[i] = new Doit();
            doittmpl[i].parameter = new Parameter[NUMMAXPARAMETER];
            for (int n = 0; n < doittmpl[i].parameter.Length; n++)
            {
                doittmpl[i].parameter[n].name = "";
                doittmpl[i].parameter[n].cval = "";
            }
        }

        ParseSpec();

        resetParser();
    }

    public void resetParser()
    {
        incommentblock = 0;
    }
    void Update()
    {
    }

    public bool CommentLineChecker(string tvml)
    {
        bool iscomment;
        tvml = tvml.Trim();

        iscomment = false;
        if (tvml.StartsWith("//") == true)
        {
            iscomment = true;
        }

        if (tvml.StartsWith("/*") == true)
        {
            incommentblock = 1;
            iscomment = true;
        }

        if (incommentblock == 1)
        {
            if (tvml.EndsWith("*/") == true)
            {
                incommentblock = 0;
                iscomment = true;
            }
            else
            {
                iscomment = true;
            }
        }

        return iscomment;
    }

    public bool IsEventOrCommandName(string Name, int For)
    {
        int i;
        if(For == 0)
        {
            for(i=0; i<doittmpl.Length; i++)
            {
                if(Name == doittmpl[i].eventname)
                {
                    return true;
                }
            }
        }
        else
        {
            for (i = 0; i < doittmpl.Length; i++)
            {
                if (Name == doittmpl[i].commandname)
                {
                    return true;
                }
                if (Name == doittmpl[i].eventname)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool EventAndCommandInnerWatcher(string OneLineTvmlScript, string EventName, string CommandName)
    {
        if(IsEventOrCommandName(EventName, 0) == false)
        {
            return false;
        }

        if(IsEventOrCommandName(CommandName, 1) == false)
        {
            return false;
        }

        return true;
    }

    public bool ParameterWatcher(string OneLineTvmlScript, string Parameter)
    {
        int indexS, indexC;
        indexS = Parameter.IndexOf('=');
        indexC = Parameter.IndexOf(',');

        if(indexC == -1)
        {
            indexC = indexS + 1;
        }

        if (indexS > indexC || indexS == -1)
        {
            return false;
        }

        return true;
    }

    public void GetPvalAndNext(string parameter, out string pval, out string next)
    {
        int indexComa;
        int indexBracket;
        string parameter2;

        pval = "";
        next = "";
        if (parameter.StartsWith("\"") == true)
        {
            parameter2 = parameter.Substring(1).Trim();
            indexBracket = parameter2.IndexOf('"');
            if (indexBracket != -1)
            {
                pval = parameter2.Substring(0, indexBracket).Trim();
                parameter2 = parameter2.Substring(indexBracket + 1).Trim();
                indexComa = parameter2.IndexOf(',');
                if (indexComa != -1)
                {
                    next = parameter2.Substring(indexComa + 1).Trim();
                }
                else
                {
                    next = "";
                }
            }
        }
        else
        {
            indexComa = parameter.IndexOf(',');
            if (indexComa != -1)
            {
                pval = parameter.Substring(0, indexComa).Trim();
                next = parameter.Substring(indexComa + 1).Trim();
            }
            else
            {
                indexBracket = parameter.IndexOf(')');
                if (indexBracket != -1)
                {
                    pval = parameter.Substring(0, indexBracket).Trim();
                }
                next = "";
            }
        }
    }

    public Doit Parser(string tvml)
    {
        int indexC;
        int indexE;
        int indexP;
        int indexUnit;
        int i, n;
        int have;
        string EventName;
        string CommandName;
        string Parameter;

        tvml = tvml.Trim();

        if (string.IsNullOrEmpty(tvml) == true)
        {
            return null;
        }

        if (CommentLineChecker(tvml) == true)
        {
            return null;
        }

        indexC = tvml.IndexOf(':');
        if (indexC == -1)
        {
            EventName = "direct";
        }
        else
        {
            EventName = tvml.Substring(0, indexC).Trim();
            tvml = tvml.Substring(indexC + 1).Trim();
        }

        indexC = tvml.IndexOf('(');
        if (indexC == -1)
        {
            return null;
        }
        CommandName = tvml.Substring(0, indexC).Trim();
        tvml = tvml.Substring(indexC + 1).Trim();

        if (string.IsNullOrEmpty(EventName) == false && string.IsNullOrEmpty(CommandName) == false)
        {
            if (EventAndCommandInnerWatcher(tvml, EventName, CommandName) == false)
            {
                return null;
            }
        }

        indexP = 0;
        for (indexE = 0; indexE < TvmlSpecText.Length; indexE++)
        {
            if (EventName == doittmpl[indexE].eventname && CommandName == doittmpl[indexE].commandname)
            {
                indexP = indexE;

                doit.eventname = EventName;
                doit.commandname = CommandName;

                for (n = 0; n < doittmpl[indexE].numparameter; n++)
                {
                    doit.parameter[n].name = doittmpl[indexE].parameter[n].name;

                    if (doittmpl[indexE].parameter[n].type == E_PARSER_PARAMETER_TYPE.EPPT_STRING)
                    {
                        doit.parameter[n].cval = doittmpl[indexE].parameter[n].cval;
                    }
                    else if(doittmpl[indexE].parameter[n].type == E_PARSER_PARAMETER_TYPE.EPPT_NUMBER)
                    {
                        doit.parameter[n].fval = doittmpl[indexE].parameter[n].fval;
                    }

                    if (doittmpl[indexE].parameter[n].type == E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SYSTEM)
                    {
                        doit.parameter[n].pis = E_PARSER_PARAMETER_IS.EPPI_SYSTEM;
                    }
                    else if (doittmpl[indexE].parameter[n].type == E_PARSER_PARAMETER_TYPE.EPPT_STRING_SYSTEM)
                    {
                        doit.parameter[n].pis = E_PARSER_PARAMETER_IS.EPPI_SYSTEM;
                    }
                    else
                    {
                        doit.parameter[n].pis = E_PARSER_PARAMETER_IS.EPPI_OMITTED;
                    }
                    //
                    // 特定パラメータが特定値を持ったかどうかを特定できるように記録する
                    //
                    if (doit.parameter[n].name == "wait")
                    {
                        if (doittmpl[indexE].parameter[n].cval == "yes")
                        {
                            doit.wait = true;
                        }
                        else
                        {
                            doit.wait = false;
                        }
                    }
                }
                break;
            }
        }

        // A known event and command that the spec does not pair make no command.
        if (indexE == TvmlSpecText.Length)
        {
            return null;
        }

        // ここから下は、パラメータを１つ１つ解析します。

        if (EventName == "direct" && string.IsNullOrEmpty(tvml) == true)
        {
            return null;
        }

        // パラメータを解釈

        if (string.IsNullOrEmpty(tvml) == true)
        {
            return null;
        }

        for (have = 0; have < doittmpl[indexP].numparameter; have++)
        {
            if (ParameterWatcher(tvml, tvml) == false)
            {
                break;
            }
            indexE = tvml.IndexOf('=');
            string valuetext;
            string next;
            string pname;
            string pval;

            pname = tvml.Substring(0, indexE).Trim();


            valuetext = tvml.Substring(indexE + 1).Trim();

            GetPvalAndNext(valuetext, out pval, out next);

            for (n = 0; n < doittmpl[indexP].numparameter; n++)
            {
                if (doittmpl[indexP].parameter[n].name != pname)
                {
                    continue;
                }

                doit.parameter[n].name = pname;

                if (pval != "")
                {
                    doit.parameter[n].pis = E_PARSER_PARAMETER_IS.EPPI_SPECIFIED;

                    if (doittmpl[indexP].parameter[n].type == E_PARSER_PARAMETER_TYPE.EPPT_STRING ||
                        doittmpl[indexP].parameter[n].type == E_PARSER_PARAMETER_TYPE.EPPT_STRING_SYSTEM)
                    {
                        if (m_definedWords.ContainsKey(doit.parameter[n].name) == true)
                        {
                            string word;
                            word = (string)m_definedWords[doit.parameter[n].name];

                            string[] words = word.Split(',');
                            foreach (string rawword in words)
                            {
                                word = rawword.Trim();
                                if (pval == word)
                                {
                                    doit.parameter[n].cval = pval;
                                    break;
                                }
                                float fv;
                                if (float.TryParse(pval, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fv) == false)
                                {
                                    doit.parameter[n].cval = pval;
                                }
                            }
                        }
                        else
                        {
                            doit.parameter[n].cval = pval;
                        }
                    }

                    if (doittmpl[indexP].parameter[n].type == E_PARSER_PARAMETER_TYPE.EPPT_NUMBER ||
                        doittmpl[indexP].parameter[n].type == E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SYSTEM)
                    {
                        string number;
                        number = pval;
                        indexUnit = pval.IndexOf("s");
                        if (indexUnit != -1)
                        {
                            number = pval.Substring(0, indexUnit);
                            doit.parameter[n].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SECOND;
                        }
                        else
                        {
                            indexUnit = pval.IndexOf("dB");
                            if (indexUnit != -1)
                            {
                                number = pval.Substring(0, indexUnit);
                                doit.parameter[n].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_DECIBEL;
                            }
                            else
                            {
                                indexUnit = pval.IndexOf("%");
                                if (indexUnit != -1)
                                {
                                    number = pval.Substring(0, indexUnit);
                                    doit.parameter[n].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_PERCENT;
                                }
                                else
                                {
                                    indexUnit = pval.IndexOf("f");
                                    if (indexUnit != -1)
                                    {
                                        number = pval.Substring(0, indexUnit);
                                        doit.parameter[n].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_FRAME;
                                    }
                                    else
                                    {
                                        number = pval;
                                        doit.parameter[n].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER;
                                    }
                                }
                            }
                        }
                        if (string.IsNullOrEmpty(number) == false && float.TryParse(number, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmpfval) == true)
                        {
                            float.TryParse(number, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out doit.parameter[n].fval);
                        }
                    }

                    if (doit.parameter[n].name == "wait")
                    {
                        if (doit.parameter[n].cval == "yes")
                        {
                            doit.wait = true;
                        }
                        else
                        {
                            doit.wait = false;
                        }
                    }
                }
                else
                {
                    doit.parameter[n].pis = E_PARSER_PARAMETER_IS.EPPI_DEFAULT;
                }
            }

            tvml = next;
        }

        return doit;
    }

    private void ParseSpec()
    {
        string[] w2 = new string[2];
        string[] w = new string[NUMMAXPARAMETER];
        string s;
        int indexP;
        for (indexP = 0; indexP < TvmlSpecText.Length; indexP++)
        {
            w2 = TvmlSpecText[indexP].Split(':');
            if (w2.Length == 1)
            {
                doittmpl[indexP].eventname = "direct";
                s = w2[0];
            }
            else
            {
                doittmpl[indexP].eventname = w2[0];
                s = w2[1];
            }

            w2 = s.Split('(');
            doittmpl[indexP].commandname = w2[0];
            s = w2[1];

            w2 = s.Split(')');
            s = w2[0];

            w = s.Split(',');

            if (w[0] == "")
            {
                doittmpl[indexP].numparameter = 0;
            }
            else
            {
                doittmpl[indexP].numparameter = w.Length;
            }

            int have;
            for (have = 0; have < doittmpl[indexP].numparameter; have++)
            {
                s = w[have];
                w2 = s.Split('=');
                s = w2[0];
                doittmpl[indexP].parameter[have].name = s;
                s = w2[1];
                //数値
                if(float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmpfval) == true)
                {
                    doittmpl[indexP].parameter[have].fval = float.Parse(s, CultureInfo.InvariantCulture);
                    doittmpl[indexP].parameter[have].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER;
                }
                else if (s == "*")
                {
                    doittmpl[indexP].parameter[have].cval = "";
                    doittmpl[indexP].parameter[have].type = E_PARSER_PARAMETER_TYPE.EPPT_NUMBER_SYSTEM;
                }
                else if (s == "&")
                {
                    doittmpl[indexP].parameter[have].cval = "";
                    doittmpl[indexP].parameter[have].type = E_PARSER_PARAMETER_TYPE.EPPT_STRING_SYSTEM;
                }
                else if (s == "$")
                {
                    doittmpl[indexP].parameter[have].cval = "";
                    doittmpl[indexP].parameter[have].type = E_PARSER_PARAMETER_TYPE.EPPT_STRING;
                }
                else
                {
                    doittmpl[indexP].parameter[have].cval = s;
                    doittmpl[indexP].parameter[have].type = E_PARSER_PARAMETER_TYPE.EPPT_STRING;
                }
            }
        }
    }
    public static  Doit[] doittmpl = new Doit[NUMSPECLINE];

    private string[] TvmlSpecText =
    {
        "character:openmodel(name=$,filename=$,assetname=$)",
        "character:casting(name=$,model=$)",
        "character:assign(name=$,gameobject=$)",
        "character:setvoice(name=$,voicetype=female,adjlevel=1.0,adjlpf=1.0,speed=1.0,pitch=1.0,intonation=1.0,volume=1.0,param0=1.0,param1=1.0,param2=1.0,paramtype=normal,voicequality=1,styleid=0,lpause=500,mpause=300,spause=150,npause=50,dicid=)",
        "character:visible(name=$,switch=on)",
        "character:position(name=$,x=0.0,y=0.0,z=0.0,rx=0.0,ry=0.0,rz=0.0,scale=1.0,posture=standing)",
        "character:talk(name=$,text=$,lipsync=1.0,caption=,speed=*,pitch=*,intonation=*,volume=*,param0=*,param1=*,param2=*,paramtype=&,wait=yes,texttype=0,voicequality=0.0,styleid=0,lpause=0.0,mpause=0.0,spause=0.0,npause=0.0,dicid=)",
        "character:talkfile(name=$,filename=$,lipsync=1.0,caption=,wait=yes)",
        "character:gesture(name=$,switch=on,type=stress+arm,speed=1.0,degree=1.0)",
        "character:walk(name=$,x=0.0,y=0.0,z=10.0,step=1,speed=1.0,stride=*,raise=*,updown=0.0,bodyswing=0.0,armswing=0.0,hipswing=0.0,headswing=0.0,waistlevel=*,wait=yes)",
        "character:step(name=$,x=0.0,y=0.0,z=0.0,speed=1.0,raise=*,type=normal,updown=0.0,bodyswing=0.0,armswing=0.0,hipswing=0.0,headswing=0.0,waistlevel=*,wait=yes)",
        "character:stop(name=$,wait=yes)",
        "character:sit(name=$,speed=1.0,hiplevel=*,hipposition=*,wait=yes)",
        "character:stand(name=$,speed=1.0,wait=yes)",
        "character:jump(name=$,x=0.0,y=0.0,z=0.0,d=0.0,height=1.0,speed=1.0,spin=0.0,mode=absolute,wait=yes)",
        "character:turn(name=$,d=0.0,speed=1.0,type=spin,mode=absolute,wait=yes)",
        "character:bow(name=$,speed=1.0,level=30.0,type=normal,wait=yes)",
        "character:tumble(name=$,rx=90.0,ry=0.0,rz=0.0,speed=1.0,wait=yes)",
        "character:byebye(name=$,hand=right,speed=1.0,degree=1.0,wait=yes)",
        "character:look(name=$,target=$,speed=1.0,type=normal,track=on,wait=yes)",
        "character:gaze(name=$,rx=0.0,ry=0.0,rz=0.0,speed=1.0,type=normal,mode=absolute,wait=yes)",
        "character:shake(name=$,switch=on,degree=1.0)",
        "character:swing(name=$,switch=on,speed=1.0,degree=1.0,type=normal)",
        "character:pose(name=$,pose=$,speed=1.0,type=servo,wait=yes)",
        "character:definepose(name=$,pose=$,joint=$,rx=0.0,ry=0.0,rz=0.0,mx=0.0,my=0.0,mz=0.0,relative=off)",
        "character:sequencepose(name=$,sequencepose=$,speed=1.0,wait=yes)",
        "character:definesequencepose(name=$,sequencepose=$,pose=$,speed=1.0,type=servo)",
        "character:action(name=$,action=$,layer=1.0,wrapmode=once,speed=1.0,degree=1.0,wait=yes)",
        "character:openmocap(motion=$,filename=$)",
        "character:mocap(name=$,motion=$,preresettime=0.5,resettime=0.5,stopmode=reset,yscale=1.0,xzscale=1.0,speed=1.0,repeat=1.0,from=-1.0,to=-1.0,ydiff=off,jointignored=$,wait=yes)",
        "character:openmouth(name=$,switch=on,degree=1.0,speed=1.0,wait=yes)",
        "character:expression(name=$,type=neutral,degree=1.0,speed=1.0,wait=yes)",
        "character:blink(name=$,switch=on,frequency=3.0)",
        "character:autogesture(name=$,switch=on,type=normal)",
        "character:openparts(part=$,filename=$)",
        "character:changeparts(name=$,joint=$,part=$)",
        "character:resetparts(name=$,joint=All)",
        "character:move(name=$,x=0.0,y=1.0,z=0.0,rx=0.0,ry=0.0,rz=0.0,speed=1.0,vx=0.0,vy=0.0,vz=1.0,v0=1.0,ylevel=0.0,bounce=1.0,gravity=1.0,type=uniform,wait=yes)",
        "character:delete(name=$)",
        // await
        "character:wait_talk(name=$)",
        "character:wait_talkfile(name=$)",
        "character:wait_walk(name=$)",
        "character:wait_step(name=$)",
        "character:wait_stop(name=$)",
        "character:wait_stand(name=$)",
        "character:wait_sit(name=$)",
        "character:wait_jump(name=$)",
        "character:wait_turn(name=$)",
        "character:wait_bow(name=$)",
        "character:wait_look(name=$)",
        "character:wait_gaze(name=$)",
        "character:wait_pose(name=$)",
        "character:wait_sequencepose(name=$)",
        "character:wait_action(name=$)",
        "character:wait_byebye(name=$)",
        "character:wait_tumble(name=$)",
        "character:wait_openmouth(name=$)",
        "character:wait_mocap(name=$)",
        "character:wait_expression(name=$)",
        "character:wait_move(name=$)",
        "narration:talk(name=$,text=$,caption=,speed=*,pitch=*,intonation=*,volume=*,param0=*,param1=*,param2=*,paramtype=&,wait=yes,texttype=0,voicequality=0.0,styleid=0,lpause=0.0,mpause=0.0,spause=0.0,npause=0.0,dicid=)",
        "narration:setvoice(name=$,voicetype=female,adjlevel=*,adjlpf=*,speed=1.0,pitch=1.0,intonation=1.0,volume=1.0,param0=1.0,param1=1.0,param2=1.0,paramtype=normal,voicequality=1,styleid=0,lpause=500,mpause=300,spause=150,npause=50,dicid=)",
        "camera:switch(name=$)",
        "camera:position(name=$,x=0.0,y=1.0,z=3.0,rx=0.0,ry=0.0,rz=0.0,vangle=50.0)",
        "camera:move(name=$,x=0.0,y=1.0,z=3.0,rx=0.0,ry=0.0,rz=0.0,vangle=50.0,speed=1.0,type=servo,style=normal,transition=continuous,wait=yes)",
        "camera:wait_move(name=$)",
        "camera:closeup(name=$,target=$,speed=1.0,dolly=on,track=off,type=servo,transition=continuous,adjx=0.0,adjy=0.0,adjz=0.0,adjrx=0.0,adjry=0.0,adjrz=0.0,adjvangle=0.0,adjpan=0.0,adjtilt=0.0,adjzoom=1.0,wait=yes)",
        "camera:wait_closeup(name=$)",
        "camera:twoshot(name=$,target1=$,target2=$,speed=1.0,dolly=on,track=off,type=servo,transition=continuous,adjx=0.0,adjy=0.0,adjz=0.0,adjrx=0.0,adjry=0.0,adjrz=0.0,adjvangle=0.0,adjpan=0.0,adjtilt=0.0,adjzoom=1.0,wait=yes)",
        "camera:wait_twoshot(name=$)",
        "camera:catch(name=$,target=$,dolly=off,speed=1.0,track=on,adjx=0.0,adjy=0.0,adjz=0.0,adjrx=0.0,adjry=0.0,adjrz=0.0,adjvangle=0.0,wait=yes)",
        "camera:wait_catch(name=$)",
        "camera:revolve(name=$,target=$,x=0.0,y=0.0,z=0.0,ry=360.0,speed=1.0,wait=yes)",
        "camera:wait_revolve(name=$)",
        "camera:editcamera(name=$,mode=perspective,size=100,nearClipPlane=0.3,farClipPlane=1000)",
        "camera:stop(name=$)",
        "camera:autoswitching(switch=on,type=normal)",
        "camera:delete(name=$)",
        "camera:disable(name=$,switch=on)",
        "camera:relativeoffset(name=$,switch=on,x=0,y=0,z=0,rx=0,ry=0,rz=0)",
        "prop:openmodel(name=$,filename=$,assetname=$)",
        "prop:visible(name=$,switch=on)",
        "prop:openimageplate(name=$,filename=$,hsize=1.0,vsize=1.0,aspect=fit)",
        "prop:openmovieplate(name=$,moviename=$,hsize=1.0,vsize=1.0,aspect=fit)",
        "prop:openwebcamplate(name=$,hsize=1.0,vsize=1.0,devicename=\"\")",
        "prop:openanimationplate(name=$,jsonfile=$,hsize=1.0,vsize=1.0,aspect=free,fps=15)",
        "prop:position(name=$,x=0.0,y=0.0,z=0.0,rx=0.0,ry=0.0,rz=0.0,scale=1.0)",
        "prop:move(name=$,x=0.0,y=0.0,z=0.0,rx=0.0,ry=0.0,rz=0.0,scale=1.0,speed=1.0,tspeed=1.0,rspeed=1.0,sspeed=1.0,wait=yes)",
        "prop:wait_move(name=$)",
        "prop:throw(name=$,vx=0.0,vy=0.0,vz=1.0,v0=1.0,ylevel=0.0,bounce=1.0,gravity=1.0,wait=yes)",
        "prop:wait_throw(name=$)",
        "prop:attach(name=$,target=$,joint=$,switch=on,x=0.0,y=0.0,z=0.0,rx=0.0,ry=0.0,rz=0.0,scale=1.0)",
        "prop:action(name=$,action=$,wait=$)",
        "prop:animationplay(name=$,switch=on)",
        "prop:wait_action(name=$,action=$,wait=$)",
        "prop:delete(name=$)",
        "prop:attachurl(name=$,url=$)",
        "set:openmodel(name=$,filename=$)",
        "set:position(name=$,x=0.0,y=0.0,z=0.0)",
        "set:action(name=$,action=$,speed=1.0,wait=yes)",
        "set:wait_action(name=$)",
        "set:change(name=$)",
        "light:flat(name=$,r=1.0,g=1.0,b=1.0,vx=0.0,vy=-1.0,vz=0.0,intensity=1.0,shadow=soft)",
        "light:point(name=$,r=1.0,g=1.0,b=1.0,x=0.0,y=0.0,z=0.0,intensity=1.0,range=10.0,shadow=soft)",
        "light:spot(name=$,r=1.0,g=1.0,b=1.0,x=0.0,y=0.0,z=0.0,vx=0.0,vy=-1.0,vz=0.0,cutoff=45.0,intensity=1.0,range=10.0,spotangle=10.0,shadow=soft)",
        "light:ambient(name=$,r=1.0,g=1.0,b=1.0)",
        "light:switch(name=$,switch=on)",
        "light:delete(name=$)",
        "movie:open(name=$,filename=$)",
        "movie:play(name=$,from=0,to=0,speed=1.0,repeat=1.0,wait=no)",
        "movie:playfile(filename=$,from=0,to=0,speed=1.0,repeat=1,wait=no)",
        "movie:stop(name=$)",
        "movie:pause(name=$)",
        "movie:resume(name=$)",
        "movie:goto(name=$,time=0)",
        "movie:wait_play(name=$,time=-1.0)",
        "movie:wait_playfile(time=-1.0)",
        "webcam:play(name=$)",
        "webcam:pause(name=$)",
        "webcam:resume(name=$)",
        "webcam:stop(name=$)",
        "title:on(bg=white,text=$)",
        "title:off()",
        "super:subtitle(text=$)",
        "super:on(text=$,x=0.0,y=0.0)",
        "super:off()",
        "sound:open(name=$,filename=$)",
        "sound:play(name=$,from=-1.0,to=-1.0,repeat=1.0,wait=no)",
        "sound:stop(name=$)",
        "sound:pause(name=$)",
        "sound:resume(name=$)",
        "sound:goto(name=$,time=0)",
        "sound:fade(name=$,level=off,speed=3.0,wait=no)",
        "sound:level(name=$,level=on)",
        "sound:delete(name=$)",
        "sound:wait_play(name=$)",
        "sound:wait_fade(name=$)",
        "drawing:openbase(name=$,x=0%,y=0%,refmode=$,height=100%,width=100%,layer=0,color=transparent)",
        "drawing:settext(name=$,parent=$,text=$,x=0%,y=0%,refmode=$,height=100%,width=100%,align=center,overtext=clip,language=ja,basecolor=transparent,halftone=100%)",
        "drawing:setimage(name=$,parent=$,filename=$,x=0%,y=0%,refmode=$,height=100%,width=100%,align=center,aspect=fit)",
        "drawing:display(name=$,switch=on)",
        "drawing:position(name=$,x=0%,y=0%,roll=0.0,layer=0)",
        "drawing:move(name=$,x=$,y=$,roll=0.0,height=100%,width=100%,speed=1.0,wait=no)",
        "drawing:fade(name=$,transparent=0%,speed=1.0,wait=yes)",
        "drawing:wait_move(name=$)",
        "drawing:wait_fade(name=$)",
        "drawing:stop(name=$)",
        "drawing:delete(name=$)",
        "cgenv:bgcolor(r=0.0,g=0.0,b=0.0)",
        "wait(time=1.0)",
        "setcaption(switch=on,displaytime=0,color=#ffffff,font=$,fontsize=5%,x=0%,y=-45%,height=50%,width=90%,border=off,borderwidth=0,bordercolor=#000000,textboxfill=on,textboxcolor=#000000,textboxtransparency=50%,textboxmargin=50%)",
        "skipscript(switch=off)",
        "playfromhere()",
        "end()",
        "reset()",
        "captionout()",
        "push()",
        "pop()",
        "developper:runmethod(name=$,method=$)",
    };
}
