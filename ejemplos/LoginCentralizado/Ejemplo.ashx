<%@ WebHandler Language="C#" Class="EjemploLogin.Ejemplo" %>
